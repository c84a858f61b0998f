/*
 * Fills organization fields on the bills a conversion has just created, once their links exist. In
 * a multi-org context, fields tied to a business relation type are grouped under the field that
 * drives them. Each head's main org is then pushed to those fields: the main org is used if it has
 * the field's org function, otherwise the first default relation entry of the field's type is
 * used. Each field that is filled then drives its own dependents. In a single-org context, every
 * org field is grouped by entity and set to the current organization on every row. Organization
 * and relation lookups are kept in per-instance dictionaries keyed by org ID.
 */
using System.Collections.Generic;
using System.Linq;
using Kingdee.BOS.App;
using Kingdee.BOS.BusinessEntity.Organizations;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn;
using Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn.Args;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.Util;

namespace IxbeNo.DE.App.ServicePlugIn
{
	public class ConvertOrgDefaultService : AbstractConvertPlugIn
	{
		/// <summary>
		/// Every org field on the target form is collected first. IsMultiOrg then decides which
		/// grouping dictionary is filled and which filler runs. The multi-org path returns early,
		/// so the single-org grouping never runs there.
		/// </summary>
		public override void OnAfterCreateLink(CreateLinkEventArgs e)
		{
			base.OnAfterCreateLink(e);
			this._targetinfo = e.TargetBusinessInfo;
			// Only head rows are walked here; sub-head and entry rows are reached through each
			// head object.
			ExtendedDataEntity[] billHeads = e.TargetExtendedDataEntities.FindByEntityKey("FBillHead");
			OrgField mainOrgField = e.TargetBusinessInfo.MainOrgField;
			this._orgFields = new List<OrgField>(from p in e.TargetBusinessInfo.GetFieldList()
			where p is OrgField
			select (OrgField)p);
			if (base.Context.IsMultiOrg)
			{
				using (List<OrgField>.Enumerator enumerator = this._orgFields.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						OrgField orgField = enumerator.Current;
						// Only fields with a relation type take part. A field with no
						// OrgBizRelField is keyed under the main org field; any other is keyed
						// under the field it names, so filling that field later fills it too.
						if (!string.IsNullOrWhiteSpace(orgField.OrgBizRel))
						{
							if (string.IsNullOrWhiteSpace(orgField.OrgBizRelField))
							{
								this.AddRelOrgField(this._relorgfields, mainOrgField.Key, orgField);
							}
							else
							{
								this.AddRelOrgField(this._relorgfields, orgField.OrgBizRelField, orgField);
							}
						}
					}
				}
				foreach (ExtendedDataEntity extendedDataEntity in billHeads)
				{
					// Trace: main org 100 with a dependent field F of type R. If F is empty and
					// org 100 has F's org function, F becomes 100; otherwise F takes the first
					// default entry of type R for org 100.
					long mainOrgId = mainOrgField.RefIDDynamicProperty.GetValue<long>(extendedDataEntity.DataEntity);
					this.SetBizRelOrgValue(mainOrgField, mainOrgId, extendedDataEntity.DataEntity);
				}
				return;
			}
			using (List<OrgField>.Enumerator enumerator = this._orgFields.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					OrgField orgField = enumerator.Current;
					// Fields with no entity key are not grouped and so are left untouched.
					if (!string.IsNullOrWhiteSpace(orgField.EntityKey))
					{
						this.AddRelOrgField(this._entityorgfields, orgField.EntityKey, orgField);
					}
				}
			}
			foreach (ExtendedDataEntity extendedDataEntity in billHeads)
			{
				this.SetCurrentOrgValue(e.TargetBusinessInfo, extendedDataEntity.DataEntity);
			}
		}

		/// <summary>
		/// Appends to the list already stored under key, or stores a new one-item list.
		/// </summary>
		private void AddRelOrgField(Dictionary<string, List<OrgField>> relorgfields, string key, OrgField orgfield)
		{
			List<OrgField> list = new List<OrgField>();
			if (relorgfields.ContainsKey(key))
			{
				list = relorgfields[key];
				list.Add(orgfield);
				return;
			}
			list.Add(orgfield);
			relorgfields.Add(key, list);
		}

		/// <summary>
		/// Pushes orgId from srcOrgField to the fields keyed under it. Relations are fetched before
		/// the key check, so they are loaded and cached even when nothing depends on the source. A
		/// dependent on the same entity or on the head is set on dataitem itself. One on a sub-head
		/// uses only its first row. Any other is treated as an entry and set on each row read from
		/// dataitem.
		/// </summary>
		private void SetBizRelOrgValue(OrgField srcOrgField, long orgId, DynamicObject dataitem)
		{
			OrgBizRelation[] orgBizRelation = this.GetOrgBizRelation(orgId);
			if (this._relorgfields.ContainsKey(srcOrgField.Key))
			{
				List<OrgField> list = this._relorgfields[srcOrgField.Key];
				foreach (OrgField orgField in list)
				{
					// The source field is skipped, so it is never written from its own value.
					if (!orgField.Key.EqualsIgnoreCase(srcOrgField.Key) && !string.IsNullOrWhiteSpace(orgField.OrgBizRel))
					{
						if (srcOrgField.EntityKey.EqualsIgnoreCase(orgField.EntityKey) || orgField.Entity is HeadEntity)
						{
							this.SetDestOrgValue(orgField, orgId, dataitem, orgBizRelation);
						}
						else if (orgField.Entity is SubHeadEntity)
						{
							SubHeadEntity subHeadEntity = orgField.Entity as SubHeadEntity;
							DynamicObjectCollection subHeadRows = subHeadEntity.DynamicProperty.GetValue<DynamicObjectCollection>(dataitem);
							if (!ObjectUtils.IsNullOrEmpty(subHeadRows) && subHeadRows.Count >= 1)
							{
								this.SetDestOrgValue(orgField, orgId, subHeadRows[0], orgBizRelation);
							}
						}
						else
						{
							EntryEntity entryEntity = orgField.Entity as EntryEntity;
							DynamicObjectCollection entryRows = entryEntity.DynamicProperty.GetValue<DynamicObjectCollection>(dataitem);
							if (!ObjectUtils.IsNullOrEmpty(entryRows))
							{
								foreach (DynamicObject entrydata in entryRows)
								{
									this.SetDestOrgValue(orgField, orgId, entrydata, orgBizRelation);
								}
							}
						}
					}
				}
			}
		}

		private void SetDestOrgValue(OrgField destOrgField, long orgId, DynamicObject dataitem, OrgBizRelation[] orgBizs)
		{
			long currentOrgId = destOrgField.RefIDDynamicProperty.GetValue<long>(dataitem);
			// An org ID above zero is kept, so an org already present is never replaced. This also
			// ends the recursion through SetOrg once a field is filled.
			if (currentOrgId > 0L)
			{
				return;
			}
			// The source org is tried first. SetOrgValue also reports true for org 0; the field is
			// then cleared and no default relation is consulted.
			if (!this.SetOrgValue(destOrgField, orgId, dataitem))
			{
				// Fallback: default entries of relations whose type equals the field's OrgBizRel.
				// Only the first is used, and if it fails the function check the field stays as it
				// was.
				IEnumerable<OrgBizRelationEntry> enumerable = from p in orgBizs
				from a in p.OrgBizRelationEntrys
				where a.IsDefault && p.BRTypeId == destOrgField.OrgBizRel
				select a;
				if (enumerable != null)
				{
					OrgBizRelationEntry[] defaultEntries = enumerable.ToArray<OrgBizRelationEntry>();
					if (defaultEntries.Length > 0)
					{
						long relationOrgId = defaultEntries[0].RelationOrgId;
						this.SetOrgValue(destOrgField, relationOrgId, dataitem);
					}
				}
			}
		}

		/// <summary>
		/// Reports whether the field was written. It gives false for a field with no lookup object,
		/// or for an org that is missing or lacks the field's function. Org 0 always counts as
		/// written, because it clears the field.
		/// </summary>
		private bool SetOrgValue(OrgField orgField, long orgId, DynamicObject dataitem)
		{
			if (orgField == null || orgField.LookUpObject == null)
			{
				return false;
			}
			if (orgId.Equals(0L))
			{
				this.SetOrg(orgField, orgId, dataitem);
				return true;
			}
			if (this.CheckOrgFieldValue(orgField, orgId))
			{
				this.SetOrg(orgField, orgId, dataitem);
				return true;
			}
			return false;
		}

		private void SetOrg(OrgField orgField, long orgId, DynamicObject dataitem)
		{
			// Zero clears both the ID and the referenced object.
			if (orgId.Equals(0L))
			{
				orgField.RefIDDynamicProperty.SetValue(dataitem, 0);
				orgField.DynamicProperty.SetValue(dataitem, null);
				return;
			}
			// The org is loaded as the field's own reference type, so the ID and the object stay
			// in step.
			DynamicObjectType orgType = (DynamicObjectType)((IComplexProperty)orgField.DynamicProperty).ComplexPropertyType;
			IViewService serviceImpl = ServiceHelper.GetService<IViewService>();
			DynamicObject orgData = serviceImpl.LoadSingle(base.Context, orgId, orgType);
			orgField.RefIDDynamicProperty.SetValue(dataitem, orgId);
			orgField.DynamicProperty.SetValue(dataitem, orgData);
			// The filled field now acts as a source for its own dependents, which is how chains of
			// related orgs are filled.
			this.SetBizRelOrgValue(orgField, orgId, dataitem);
		}

		/// <summary>
		/// Walks every entity of the form but touches only those that have grouped org fields.
		/// </summary>
		private void SetCurrentOrgValue(BusinessInfo info, DynamicObject headdata)
		{
			foreach (Entity entity in info.Entrys)
			{
				if (this._entityorgfields.ContainsKey(entity.Key))
				{
					this.SetEntityOrgValue(entity, headdata);
				}
			}
		}

		/// <summary>
		/// Sets every grouped field on each row of the entity to the current organization,
		/// overwriting any value. The sub-head test comes before the head test and the sub-entry
		/// test before the entry test, so a type that passes both is handled by the narrower
		/// branch.
		/// </summary>
		private void SetEntityOrgValue(Entity entity, DynamicObject headdata)
		{
			if (entity is SubHeadEntity)
			{
				SubHeadEntity subHeadEntity = (SubHeadEntity)entity;
				DynamicObjectCollection subHeadRows = subHeadEntity.DynamicProperty.GetValue<DynamicObjectCollection>(headdata);
				// FirstOrDefault gives null when the sub-head has no row; such a sub-head is
				// skipped.
				DynamicObject subHeadRow = subHeadRows.FirstOrDefault<DynamicObject>();
				if (subHeadRow == null)
				{
					return;
				}
				using (List<OrgField>.Enumerator enumerator = this._entityorgfields[entity.Key].GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						OrgField orgField = enumerator.Current;
						this.SetSingleOrg(orgField, base.Context.CurrentOrganizationInfo.ID, subHeadRow);
					}
					return;
				}
			}
			if (entity is HeadEntity)
			{
				string key = entity.Key;
				using (List<OrgField>.Enumerator enumerator = this._entityorgfields[key].GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						OrgField orgField = enumerator.Current;
						this.SetSingleOrg(orgField, base.Context.CurrentOrganizationInfo.ID, headdata);
					}
					return;
				}
			}
			if (entity is SubEntryEntity)
			{
				SubEntryEntity subEntryEntity = (SubEntryEntity)entity;
				EntryEntity parentEntity = subEntryEntity.ParentEntity;
				// Sub-entry rows are reached through the parent entry's rows read from the head.
				DynamicObjectCollection parentRows = parentEntity.DynamicProperty.GetValue<DynamicObjectCollection>(headdata);
				foreach (DynamicObject entryData in parentRows)
				{
					DynamicObjectCollection subEntryRows = subEntryEntity.DynamicProperty.GetValue<DynamicObjectCollection>(entryData);
					using (IEnumerator<DynamicObject> rowEnumerator = subEntryRows.GetEnumerator())
					{
						while (rowEnumerator.MoveNext())
						{
							DynamicObject entrydata = rowEnumerator.Current;
							using (List<OrgField>.Enumerator fieldEnumerator = this._entityorgfields[entity.Key].GetEnumerator())
							{
								while (fieldEnumerator.MoveNext())
								{
									OrgField orgField = fieldEnumerator.Current;
									this.SetSingleOrg(orgField, base.Context.CurrentOrganizationInfo.ID, entrydata);
								}
								continue;
							}
						}
						continue;
					}
				}
				return;
			}
			if (entity is EntryEntity)
			{
				EntryEntity entryEntity = (EntryEntity)entity;
				DynamicObjectCollection entryRows = entryEntity.DynamicProperty.GetValue<DynamicObjectCollection>(headdata);
				using (IEnumerator<DynamicObject> rowEnumerator = entryRows.GetEnumerator())
				{
					while (rowEnumerator.MoveNext())
					{
						DynamicObject entrydata = rowEnumerator.Current;
						using (List<OrgField>.Enumerator fieldEnumerator = this._entityorgfields[entity.Key].GetEnumerator())
						{
							while (fieldEnumerator.MoveNext())
							{
								OrgField orgField = fieldEnumerator.Current;
								this.SetSingleOrg(orgField, base.Context.CurrentOrganizationInfo.ID, entrydata);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Unlike SetOrg, this writes without the org function check, without clearing on zero and
		/// without driving dependent fields.
		/// </summary>
		private void SetSingleOrg(OrgField orgField, long orgId, DynamicObject dataitem)
		{
			DynamicObjectType orgType = (DynamicObjectType)((IComplexProperty)orgField.DynamicProperty).ComplexPropertyType;
			IViewService serviceImpl = ServiceHelper.GetService<IViewService>();
			DynamicObject orgData = serviceImpl.LoadSingle(base.Context, orgId, orgType);
			orgField.RefIDDynamicProperty.SetValue(dataitem, orgId);
			orgField.DynamicProperty.SetValue(dataitem, orgData);
		}

		/// <summary>
		/// Returns false when the org cannot be read. Otherwise it returns true only if the org
		/// lists the field's required function.
		/// </summary>
		private bool CheckOrgFieldValue(OrgField orgField, long orgId)
		{
			bool result = true;
			Organization organization = this.ReadOrgInfo(orgId);
			if (organization == null)
			{
				return false;
			}
			string orgFunctions = organization.OrgFunctions;
			result = this.CheckContainsOrgFunsinfo(orgField.OrgFuncs, orgFunctions);
			return result;
		}

		/// <summary>
		/// An empty requirement passes any org; a requirement against an empty list fails. Matching
		/// is whole-item and case-insensitive after a comma split with no trimming: required "x"
		/// matches "y,X" but not "y, x".
		/// </summary>
		private bool CheckContainsOrgFunsinfo(string strOrgFun, string strOrgFuncs)
		{
			bool result = false;
			if (string.IsNullOrWhiteSpace(strOrgFun))
			{
				return true;
			}
			if (string.IsNullOrWhiteSpace(strOrgFuncs) && !string.IsNullOrWhiteSpace(strOrgFun))
			{
				return false;
			}
			string str = strOrgFuncs;
			char[] separator = new char[]
			{
				','
			};
			foreach (string value in str.Split(separator))
			{
				if (value.EqualsIgnoreCase(strOrgFun))
				{
					result = true;
					return result;
				}
			}
			return result;
		}

		/// <summary>
		/// Cached per org, including an empty array when the org has no relation rows, so each org
		/// is queried once. Each loaded row, holding the org, relation org, relation type and
		/// default flag, becomes an OrgBizRelation.
		/// </summary>
		private OrgBizRelation[] GetOrgBizRelation(long orgId)
		{
			OrgBizRelation[] relations = null;
			this._dctOrgBizRelation.TryGetValue(orgId, out relations);
			if (relations != null)
			{
				return relations;
			}
			List<SelectorItemInfo> selectorFields = new List<SelectorItemInfo>
			{
				new SelectorItemInfo("FOrgID"),
				new SelectorItemInfo("FRelationOrgID"),
				new SelectorItemInfo("FBRTypeID"),
				new SelectorItemInfo("FIsDefault")
			};
			OQLFilter oqlfilter = new OQLFilter();
			OQLFilterHeadEntityItem oqlfilterHeadEntityItem = new OQLFilterHeadEntityItem();
			oqlfilterHeadEntityItem.FilterString = string.Format(" FOrgID=" + orgId.ToString());
			oqlfilter.Add(oqlfilterHeadEntityItem);
			IViewService serviceImpl = ServiceHelper.GetService<IViewService>();
			DynamicObject[] relationRows = serviceImpl.Load(base.Context, "ORG_BizRelation", selectorFields, oqlfilter);
			relations = new OrgBizRelation[relationRows.Length];
			int index = 0;
			foreach (DynamicObject item in relationRows)
			{
				relations[index] = new OrgBizRelation(item);
				index++;
			}
			this._dctOrgBizRelation.Add(orgId, relations);
			return relations;
		}

		/// <summary>
		/// Only a found org is cached. A missing one returns null and is queried again on the next
		/// call.
		/// </summary>
		private Organization ReadOrgInfo(long orgId)
		{
			Organization organization = null;
			this._dctOrganization.TryGetValue(orgId, out organization);
			if (organization != null)
			{
				return organization;
			}
			List<SelectorItemInfo> selectorFields = new List<SelectorItemInfo>
			{
				new SelectorItemInfo("FOrgID"),
				new SelectorItemInfo("FNumber"),
				new SelectorItemInfo("FName"),
				new SelectorItemInfo("FOrgFunctions")
			};
			OQLFilter oqlfilter = new OQLFilter();
			OQLFilterHeadEntityItem oqlfilterHeadEntityItem = new OQLFilterHeadEntityItem();
			oqlfilterHeadEntityItem.FilterString = string.Format(" FOrgID={0}", orgId);
			oqlfilter.Add(oqlfilterHeadEntityItem);
			IViewService serviceImpl = ServiceHelper.GetService<IViewService>();
			DynamicObject[] orgRows = serviceImpl.Load(base.Context, "ORG_Organizations", selectorFields, oqlfilter);
			if (orgRows.Count<DynamicObject>() > 0)
			{
				organization = new Organization(orgRows[0]);
				this._dctOrganization.Add(orgId, organization);
			}
			return organization;
		}

		/// <summary>
		/// Returns the keys of the entity's ancestors, head first, ending at its direct parent; a
		/// head gives an empty list. Example: sub-entry S under entry E collects E, then head H,
		/// and after the reverse gives H, E.
		/// </summary>
		private List<string> GetEntityParentList(BusinessInfo info, Entity entity)
		{
			List<string> list = new List<string>();
			HeadEntity headEntity = (from p in info.Entrys
			where p is HeadEntity
			select (HeadEntity)p).FirstOrDefault<HeadEntity>();
			if (!(entity is HeadEntity))
			{
				if (entity is SubHeadEntity || entity is EntryEntity)
				{
					list.Add(headEntity.Key);
				}
				else if (entity is SubEntryEntity)
				{
					Entity parentEntity = ((SubEntryEntity)entity).ParentEntity;
					// The walk climbs while the parent is itself a sub-entry and stops at the
					// first parent that is not.
					do
					{
						list.Add(parentEntity.Key);
						if (parentEntity is SubEntryEntity)
						{
							parentEntity = ((SubEntryEntity)parentEntity).ParentEntity;
						}
						else
						{
							parentEntity = null;
						}
					}
					while (parentEntity != null);
					list.Add(headEntity.Key);
				}
			}
			list.Reverse();
			return list;
		}

		/// <summary>
		/// Target form metadata from the last OnAfterCreateLink call.
		/// </summary>
		private BusinessInfo _targetinfo;

		private List<OrgField> _orgFields = new List<OrgField>();

		/// <summary>
		/// Key of a driving org field, or the main org key, mapped to the fields with a relation
		/// type that it drives.
		/// </summary>
		private Dictionary<string, List<OrgField>> _relorgfields = new Dictionary<string, List<OrgField>>();

		/// <summary>
		/// Entity key mapped to the org fields on that entity; filled only in a single-org context.
		/// </summary>
		private Dictionary<string, List<OrgField>> _entityorgfields = new Dictionary<string, List<OrgField>>();

		/// <summary>
		/// Relation rows per org ID, filled by GetOrgBizRelation.
		/// </summary>
		private Dictionary<long, OrgBizRelation[]> _dctOrgBizRelation = new Dictionary<long, OrgBizRelation[]>();

		/// <summary>
		/// Organizations per org ID, filled by ReadOrgInfo only for orgs that were found.
		/// </summary>
		private Dictionary<long, Organization> _dctOrganization = new Dictionary<long, Organization>();
	}
}
