/*
 * Describes the titles a legal form allows. Each LegalFormTitle holds a title id and three flags:
 * CanHaveFunction, CanHaveShareTransaction and CanBeAMoralActor. LegalFormTitles keeps these
 * titles in a list created on first read. Each setter calls NotifyPropertyChanged only when the
 * value really changes.
 */
using OBVATO.Utilities;
using System.Collections.Generic;

namespace OBVATO.Core.MetaData
{
    public class LegalFormTitle : BaseMetaData
    {
        /// <summary>
        /// TitleId defaults to 0 until set, and the three flags default to false.
        /// </summary>
        private int m_TitleId;
        public int TitleId
        {
            get { return m_TitleId; }
            set
            {
                if (value != this.m_TitleId)
                {
                    this.m_TitleId = value;
                    this.NotifyPropertyChanged("TitleId");
                }
            }
        }

        private bool m_CanHaveFunction;
        public bool CanHaveFunction
        {
            get { return m_CanHaveFunction; }
            set
            {
                if (this.m_CanHaveFunction != value)
                {
                    this.m_CanHaveFunction = value;
                    this.NotifyPropertyChanged("CanHaveFunction");
                }
            }
        }

        private bool m_CanHaveShareTransaction;
        public bool CanHaveShareTransaction
        {
            get { return m_CanHaveShareTransaction; }
            set
            {
                if (this.m_CanHaveShareTransaction != value)
                {
                    this.m_CanHaveShareTransaction = value;
                    this.NotifyPropertyChanged("CanHaveShareTransaction");
                }
            }
        }

        private bool m_CanBeAMoralActor;
        public bool CanBeAMoralActor
        {
            get { return m_CanBeAMoralActor; }
            set
            {
                if (this.m_CanBeAMoralActor != value)
                {
                    this.m_CanBeAMoralActor = value;
                    this.NotifyPropertyChanged("CanBeAMoralActor");
                }
            }
        }
    }

    public class LegalFormTitles : BaseMetaData
    {
        private List<LegalFormTitle> m_Titles;
        public List<LegalFormTitle> Titles
        {
            get
            {
                // Creating the list here notifies nothing, and adding or removing titles inside it
                // doesn't notify either; only assigning another list does. After the setter stores
                // null, the next read returns a new, empty list.
                if (m_Titles == null)
                {
                    m_Titles = new List<LegalFormTitle>();

                }
                return m_Titles;
            }
            set
            {
                if (value != m_Titles)
                {
                    m_Titles = value;
                    this.NotifyPropertyChanged("Titles");
                }
            }
        }
    }
    /// <summary>
    /// Its constructor gives the base a lambda that returns a new LegalFormTitles, starting with no
    /// titles.
    /// </summary>
    public class LegalFormTitlesFactory : MetaDataFactoryRegister<LegalFormTitles>
    {
        public LegalFormTitlesFactory() : base(() => new LegalFormTitles()) { }
    }
}
