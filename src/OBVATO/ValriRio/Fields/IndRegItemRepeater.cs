/*
 * Steps through the declared entries of a corporate-book matter's individuals register one at a
 * time, forcing each into the field loader as the IRI value. InitRepeater picks the register,
 * fetches actor names in one query and caches the entries sorted by name; later calls only rewind.
 * NextRepeatRecord hands out entries in that order, and GetRepeaterData describes each cached
 * entry by its position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.Types;
using OBVATO.Core.MetaData;
using OBVATO.Core.Tools.Extensions;

namespace OBVATO.ValriRio.Fields
{
    public class IndRegItemRepeater : IFieldRepeater
    {
        public IndRegItemRepeater(IFieldLoader loader)
        {
            // The loader must be a FieldLoader90; any other implementation leaves m_Loader null,
            // and the other methods dereference it.
            this.m_Loader = loader as FieldLoader90;
        }

        int m_currentIndex;
        List<IndividualsRegisterItemData> ResultList;

        /// <summary>
        /// Register selector written into GetRepeaterData as ObjectId: 2 by default, set to 1 when
        /// InitRepeater gets "bu" in any letter case.
        /// </summary>
        private int m_RegistryTypeSystemId = 2;

        private FieldLoader90 m_Loader { get; set; }

        public int InitRepeater(string repeatType, string registryType = "paci")
        {
            registryType = string.IsNullOrEmpty(registryType) ? "paci" : registryType.ToLower();
            if (registryType == "bu") { m_RegistryTypeSystemId = 1; }

            // Entries are built only on the first call that has a matter; later calls reuse the
            // cached list whatever registryType they pass.
            if (this.ResultList == null && m_Loader.MatterRef != null)
            {
                ResultList = new List<IndividualsRegisterItemData>();
                var matterRef = m_Loader.MatterRef;
                // Only matter type 10 carrying corporate-book metadata has a register; any other
                // matter leaves the list empty.
                if (matterRef.MatterTypeSystemId == 10 && matterRef.MatterTypeMetaData.MetaDataObject is CorporateBookMatterBaseMetaData)
                {
                    var data = matterRef.MatterTypeMetaData.MetaDataObject as CorporateBookMatterBaseMetaData;
                    IndividualsRegisterData indReg = null;
                    if (data != null)
                        if (registryType == "bu")
                        {
                            indReg = data.IndividualsRegisterDatas.FirstOrDefault(x => x.SystemId == 1);
                        }
                        else indReg = data.IndividualsRegisterDatas.FirstOrDefault(x => (x.SystemId.GetValueOrDefault(2) == 2));

                    if (indReg != null)
                    {
                        var items = indReg.Items.Where(x => x.IsDeclared);
                        var actors = items.Select(x => x.ActorId).Distinct().ToArray();
                        if (actors != null && actors.Any())
                        {
                            var ilQuery = new Core.DataObjects.IndexedActorCollection(m_Loader.Context);
                            ilQuery.Query(new Enum[]{Core.DataObjects.StandardAttributes.Id, Core.DataObjects.IndexedActorAttributes.Name},
                                new Core.Filter.Criterion(Core.DataObjects.IndexedDataEntity.Actor, Core.DataObjects.StandardAttributes.Id, actors),0,0);
                            var actorDic = ilQuery.ToDictionary(x => x.Id, y => ((Core.DataObjects.IndexedActor)y).Name);
                            // An actor missing from the query result leaves res null, because
                            // TryGetValue sets its out value to default, so that entry sorts
                            // before the named ones.
                            ResultList = items.OrderBy(x =>
                            {
                                string res = string.Empty;
                                actorDic.TryGetValue(x.ActorId, out res);
                                return res;
                            }).ToList();
                        }
                    }
                }
                // With no register or no declared entries, IRI is forced to null on the loader.
                if (ResultList.Count == 0) { m_Loader.ForceValue("IRI", null); }
            }
            // The cursor rewinds on every call, so a second InitRepeater replays the same entries
            // from the start.
            m_currentIndex = 0;
            return this.ResultList != null ? this.ResultList.Count : 0;
        }

        public bool NextRepeatRecord(bool isNextField = false)
        {
            bool res = false;
            if (ResultList != null)
            {
                if (m_currentIndex < ResultList.Count)
                {
                    var resData = ResultList[m_currentIndex++];
                    m_Loader.ForceValue("IRI", resData);                    
                    res = true;
                }
                else
                {
                    // Past the last entry, IRI and PER are reloaded by the loader in place of the
                    // forced entry; an uninitialised repeater returns false without touching the
                    // loader.
                    m_Loader.ReloadValue("IRI");
                    m_Loader.ReloadValue("PER");
                }
            }
            return res;
        }

        public IEnumerable<FusionRepeaterData> GetRepeaterData()
        {
            List<FusionRepeaterData> res = new List<FusionRepeaterData>();
            if (ResultList != null)
            {
                var matter = this.m_Loader.MatterRef;
                for (int i = 0; i < ResultList.Count; i++)
                {
                    FusionRepeaterData mpre = new FusionRepeaterData { DataGroups = new List<FusionRepeaterGroup>() };
                    // One group per entry: the negated matter class id and the register id locate
                    // the register, and MetaDataIndexes holds the entry's position, e.g. the third
                    // entry gives index 2.
                    mpre.DataGroups.Add(new FusionRepeaterGroup
                    {
                        GroupCode = new[] { "IRI" },
                        ObjectClassId = -matter.ClassId,
                        ObjectId = m_RegistryTypeSystemId,
                        MetaDataIndexes = new[] { i }
                    });
                    res.Add(mpre);
                }
            }
            return res;
        }
    }
}
