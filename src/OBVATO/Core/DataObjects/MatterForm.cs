using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// A form filled for a matter: the form, the matter, its own identifier (GUIDId) and title,
    /// the address its web hooks are sent to, and its answers (the tree of MatterFormItemLink,
    /// read at once).
    /// </summary>
    public class MatterForm : BusinessObject
    {
        private LazyBusinessObject<Form> m_Form;
        private LazyBusinessObject<Matter> m_Matter;
        private LazyBusinessObjectCollection<MatterFormItemLinkCollection> m_Items;

        public MatterForm(Context context = null) : base(context)
        {
        }

        public MatterForm(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public MatterForm(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        protected override void Initialize()
        {
            base.Initialize();
            m_Form = new LazyBusinessObject<Form>(Singleton<FormCreator>.Instance, this, MatterFormAttributes.FormId, false, Context);
            m_Matter = new LazyBusinessObject<Matter>(Singleton<MatterCreator>.Instance, this, MatterFormAttributes.MatterId, false, Context);
            m_Items = CreateLazyDependency(Singleton<MatterFormItemLinkCollectionCreator>.Instance, MatterFormItemLinkAttributes.MatterFormId);
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DAMatterForm(Context.Storage);
        }

        public override string ToString()
        {
            return NavTitle ?? Form?.ToString() ?? string.Empty;
        }

        /// <summary>
        /// Gives the filled form an answer for each question of its form, in the tree of the form
        /// (each with its own identifier), when it holds none yet.
        /// </summary>
        public void InitializeNewItems()
        {
            if (Form == null || Items.Any(x => !x.IsDeleted))
                return;

            foreach (FormItemLink link in Form.Items)
                Items.Add(CreateItem(link));
        }

        private MatterFormItemLink CreateItem(FormItemLink link)
        {
            MatterFormItemLink item = new MatterFormItemLink(Context)
            {
                FormItemLinkId = link.Id,
                FormItemLink = link,
                GUIDId = Guid.NewGuid().ToString()
            };
            foreach (FormItemLink child in link.Children)
                item.Children.Add(CreateItem(child));
            return item;
        }

        /// <summary>
        /// All the answers of the form, the children included.
        /// </summary>
        public IEnumerable<MatterFormItemLink> GetAllItems()
        {
            return Items.GetRecursiveList();
        }

        #region Properties

        /// <summary>
        /// The identifier of the filled form outside the database (web forms).
        /// </summary>
        public string GUIDId
        {
            get { return Attributes[MatterFormAttributes.GUIDId] as string; }
            set { SetAttribute(MatterFormAttributes.GUIDId, value); }
        }

        public string NavTitle
        {
            get { return Attributes[MatterFormAttributes.NavTitle] as string; }
            set { SetAttribute(MatterFormAttributes.NavTitle, value); }
        }

        public int FormId
        {
            get { return Attributes[MatterFormAttributes.FormId].CastTo<int>(); }
            set { SetAttribute(MatterFormAttributes.FormId, value); }
        }

        public Form Form
        {
            get { return m_Form.Value; }
            set { SetObjectProperty(nameof(Form), m_Form, value); }
        }

        public int MatterId
        {
            get { return Attributes[MatterFormAttributes.MatterId].CastTo<int>(); }
            set { SetAttribute(MatterFormAttributes.MatterId, value); }
        }

        public Matter Matter
        {
            get { return m_Matter.Value; }
            set { SetObjectProperty(nameof(Matter), m_Matter, value); }
        }

        /// <summary>
        /// The address the events of the filled form are posted to.
        /// </summary>
        public string WebHooksUrl
        {
            get { return Attributes[MatterFormAttributes.WebHooksUrl] as string; }
            set { SetAttribute(MatterFormAttributes.WebHooksUrl, value); }
        }

        /// <summary>
        /// The answers: the top links, each with its children.
        /// </summary>
        public MatterFormItemLinkCollection Items
        {
            get { return m_Items.Value; }
        }

        #endregion
    }
}
