/*
 * A menu entry tied to one Matter: it hands name, icon, context, container and feature id to
 * JCStandardMenuView and keeps the Matter for subclasses.
 */
using System.Windows;
using System.Windows.Controls;

using OBVATO.Business.Model;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Core.DataObjects;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
    public class JCMatterMenuModel : JCStandardMenuView
    {
        /// <summary>
        /// Set once in the constructor and not read here; it is protected so that derived menu
        /// models can reach their matter.
        /// </summary>
        protected Matter m_Matter;

        public JCMatterMenuModel(string name, JCIcon icon, Matter matter, Context context, ContainerModel containerModel, int featureId = 0)
            : base(name, icon, context, containerModel, featureId)
        {
            m_Matter = matter;
        }
    }
}
