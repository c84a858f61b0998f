/*
 * Records rows deleted from a document's entry collections by adding one row per deleted row id to
 * T_DE_DELETEDRECORD, along with the target table name and the org id. Each public overload
 * gathers its INSERT statements into one StringBuilder through SetInsertSql, then runs them in a
 * single DBUtils.Execute call. Every overload returns false when no statement was built. It
 * returns true when the execute reports affected rows and throws otherwise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.Contracts;
using Kingdee.BOS.Core.Metadata.EntityElement;

namespace IxbeNo.DE.App.Core
{
    public class DeletedRecordService : IDeletedRecordService
    {
        public bool InsertDeletedRecord(Context ctx, DynamicObject dataEntity, BusinessInfo businessInfo)
        {
            long billId = Convert.ToInt64(dataEntity["Id"]);
            // The org id taken from UseOrgId_Id is written to FSHOPID for every deleted row.
            long orgId = Convert.ToInt64(dataEntity["UseOrgId_Id"]);
            StringBuilder sql = new StringBuilder();

            foreach (var BoyEntry in businessInfo.Entrys)
            {
                string entryKey = ((AbstractElement)BoyEntry).Key;
                // Skips the header entity, and the comparison ignores case.
                if (entryKey.ToUpperInvariant() != "FBILLHEAD")
                {
                    AbstractElement abstractElement = businessInfo.Elements.FirstOrDefault((Element x) => ((AbstractElement)x).Key == ((AbstractElement)BoyEntry).Key);
                    // Sub-entries are skipped here because they are reached through their parent's
                    // ChildEntitys below.
                    if (abstractElement != null && !(abstractElement is SubEntryEntity))
                    {
                        EntryEntity parentEntryEntity = abstractElement as EntryEntity;
                        DynamicObjectCollection parentRows = (DynamicObjectCollection)dataEntity[((Entity)parentEntryEntity).EntryName];
                        SetInsertSql(sql, parentRows.DeleteRows, ((Entity)parentEntryEntity).TableName, orgId);

                        foreach (SubEntryEntity childrenEntry in parentEntryEntity.ChildEntitys)
                        {
                            EntryEntity entryEntity = businessInfo.Elements.FirstOrDefault((Element x) => ((AbstractElement)x).Key == ((AbstractElement)childrenEntry).Key) as EntryEntity;
                            // Only rows still in parentRows are visited, not the rows in its
                            // DeleteRows, so child deletions are read from the remaining parent
                            // rows.
                            foreach (DynamicObject parentRow in parentRows)
                            {
                                SetInsertSql(sql, ((DynamicObjectCollection)parentRow[((Entity)entryEntity).EntryName]).DeleteRows, ((Entity)entryEntity).TableName, orgId);
                            }
                        }
                    }
                }

            }
            // An empty builder means nothing was deleted, so no database call is made.
            if (sql.Length > 0)
            {
                // All statements run as one batch, and a result of 0 or less falls through to the
                // exception.
                if (DBUtils.Execute(ctx, "/*dialect*/ " + sql.ToString()) > 0)
                {
                    return true;
                }

                throw new Exception("插入T_DE_DELETEDRECORD失败"); ;
            }
            return false;
        }

        public bool InsertDeletedRecord(Context ctx, DynamicObject dataEntity, Dictionary<string, string> entityDic)
        {
            long orgid = Convert.ToInt64(dataEntity["UseOrgId_Id"]);
            StringBuilder sql = new StringBuilder();
            // Each key names an entry collection on dataEntity, and its value is the table name
            // recorded for that collection's deleted rows.
            foreach (string entity in entityDic.Keys)
            {
                SetInsertSql(sql, ((DynamicObjectCollection)dataEntity[entity]).DeleteRows, entityDic[entity], orgid);
            }

            if (sql.Length > 0)
            {
                if (DBUtils.Execute(ctx, "/*dialect*/ " + sql.ToString()) > 0)
                {
                    return true;
                }

                throw new Exception("插入T_DE_DELETEDRECORD失败"); ;
            }
            return false;
        }

        public bool InsertDeletedRecord(Context ctx, string table, long fid, long orgId)
        {
            StringBuilder sql = new StringBuilder();
            // This overload always builds exactly one statement, so it always reaches Execute.
            SetInsertSql(sql, table, fid, orgId);

            if (sql.Length > 0)
            {
                if (DBUtils.Execute(ctx, "/*dialect*/ " + sql.ToString()) > 0)
                {
                    return true;
                }

                throw new Exception("插入T_DE_DELETEDRECORD失败"); ;
            }
            return false;
        }

        /// <param name="table">所属表</param>
        private void SetInsertSql(StringBuilder sql, IList<DynamicObject> deleteRows, string table, long orgId)
        {
            foreach (DynamicObject dyRow in deleteRows)
            {
                // Each deleted row's Id becomes the FID column.
                long fEntryId = Convert.ToInt64(dyRow["Id"]);

                SetInsertSql(sql, table, fEntryId, orgId);
            }
        }

        private void SetInsertSql(StringBuilder sql, string table, long fEntryId, long orgId)
        {
            // Null becomes empty, and single quotes are doubled so the name stays inside its SQL
            // literal; for example, A'B becomes 'A''B'. The ids are numeric and are interpolated
            // without quoting.
            string safeTable = (table ?? string.Empty).Replace("'", "''");
            // AppendLine keeps each INSERT on its own line, and NEWID and GETDATE are evaluated by
            // the database per row.
            sql.AppendLine($@"INSERT T_DE_DELETEDRECORD(FGUID, FTARGETTABLE, FID, FMODIFYDATE, FSHOPID)
VALUES(NEWID(), '{safeTable}', {fEntryId}, GETDATE(), {orgId})");
        }
    }
}
