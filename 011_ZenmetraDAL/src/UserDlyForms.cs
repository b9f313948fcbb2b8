/*
 * Reads and writes the UserDlyForms table through MySqlHelperUtil on the
 * DbAccess.BelrariaConnString database. Rows are soft-deleted by setting DeleteStatus to 1 and
 * ordered by IndexID, and the row whose FormName is 'Default' is kept out of the ordering and the
 * active lists. Insert and Update call GetMaxIndex first, so that a newly active row lands after
 * the current last position. Reset chains Delete, Exsist, Update/UpdateStatus and Insert to
 * rebuild the whole active set from a list. Most writes run while holding the object returned by
 * DbAccess.GetMySqlWriteLock_MainDB(), which is released when its using block ends.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Reflection;
using MySql.Data.MySqlClient;
using System.Data;
using log4net;
using Zenmetra.Models;
using Zenmetra.Utility;

namespace Zenmetra.DAL
{
    /// <summary>
    /// Data access for user delivery forms: list and lookup queries, soft delete, reordering by
    /// IndexID, and joins to DlyCorp on DlyCorpId = CorpId. The class has no instance state, so any
    /// instance works the same as any other.
    /// </summary>
    public class UserDlyForms
    {
        /// <summary>
        /// One log4net logger shared by all instances, named after this class. Each catch block
        /// writes the full exception text here before it returns a fallback value or rethrows.
        /// </summary>
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Returns raw rows as a DataTable. When isdefault is false, it returns the active
        /// non-Default rows in IndexID order. When it is true, it returns only rows named
        /// 'Default', whatever their DeleteStatus. On any error it logs and returns an empty table,
        /// so callers cannot tell a failure from an empty result.
        /// </summary>
        public DataTable GetList(bool isdefault)
        {
            string strSql = null;
            try
            {
                if (!isdefault)
                {
                    strSql = "SELECT * FROM `UserDlyForms` WHERE `FormName` <> 'Default' AND DeleteStatus = 0  ORDER BY IndexID ASC";
                }
                else
                {
                    // This branch does not filter on DeleteStatus, so a Default row that has been
                    // soft-deleted is still returned.
                    strSql = "SELECT * FROM `UserDlyForms` WHERE `FormName` = 'Default'  ORDER BY IndexID ASC";
                }
                return MySqlHelperUtil.ExecuteDataTable(DbAccess.BelrariaConnString, CommandType.Text, strSql);
            }
            catch (Exception e)
            {
                Logger.Error(e.ToString());
                return new DataTable();
            }
        }

        /// <summary>
        /// Looks up one row by exact FormName, whether it is active or deleted, and fills every
        /// column Update depends on: UserFormId, DeleteStatus and IndexID. It returns the first
        /// matching row, or null if no row matches or the query throws.
        /// </summary>
        public UserDlyFormsInfo GetModel(string FormName)
        {
            UserDlyFormsInfo model = null;
            MySqlParameter[] paramArray = new MySqlParameter[]{
				new MySqlParameter("@FormName", MySqlDbType.String,100)
			};
            paramArray[0].Value = FormName;
            try
            {
                string strSql = "SELECT * From `UserDlyForms` WHERE `FormName` = @FormName";
                // The write lock is held for the whole read as well as the query, so this lookup
                // waits on the same lock as the writers.
                using (MySqlWriteLock l = DbAccess.GetMySqlWriteLock_MainDB())
                using (MySqlDataReader dr = MySqlHelperUtil.ExecuteReader(DbAccess.BelrariaConnString, CommandType.Text, strSql, paramArray))
                {
                    while (dr.Read())
                    {
                        model = new UserDlyFormsInfo();
                        model.UserFormId = MySqlHelperUtil.GetInt(dr, "UserFormId");
                        model.FormName = MySqlHelperUtil.GetString(dr, "FormName");
                        model.PrinterName = MySqlHelperUtil.GetString(dr, "PrinterName");
                        model.DeleteStatus = MySqlHelperUtil.GetInt(dr, "DeleteStatus");
                        model.DlyCorpId = MySqlHelperUtil.GetInt(dr, "DlyCorpId");
                        model.MatchKeyword = MySqlHelperUtil.GetString(dr, "MatchKeyword");
                        model.MdType = MySqlHelperUtil.GetInt(dr, "MdType");
                        model.IndexID = MySqlHelperUtil.GetInt(dr, "IndexID");
                        model.BranchCode = MySqlHelperUtil.GetString(dr, "BranchCode");
                        // Returning from inside the loop means only the first row read is used if
                        // several rows share a FormName.
                        return model;
                    }
                    dr.Close();
                }
            }
            catch (Exception e)
            {
                Logger.Error(e.ToString());
            }
            return null;
        }

        /// <summary>
        /// Builds the typed list of active non-Default forms in IndexID order, with the carrier's
        /// Name, TBCode and PPCode attached from DlyCorp. The LEFT JOIN keeps forms whose DlyCorpId
        /// has no matching CorpId. Rows already read stay in the list if an error occurs partway
        /// through, and the list is returned after the error is logged.
        /// </summary>
        public List<UserDlyFormsInfo> GetList()
        {
            List<UserDlyFormsInfo> modelList = new List<UserDlyFormsInfo>();
            UserDlyFormsInfo model = null;
            string strSql = "SELECT A.*,B.`Name`, B.`TBCode`, B.`PPCode` From `UserDlyForms` A Left JOIN `DlyCorp` B ON A.`DlyCorpId` = B.`CorpId` WHERE `FormName` <> 'Default' AND `DeleteStatus` = 0   ORDER BY IndexID ASC";
                                                                                                                                                                               
            try
            {
                   using (MySqlDataReader dr = MySqlHelperUtil.ExecuteReader(DbAccess.BelrariaConnString, CommandType.Text, strSql))
                   {
                       while (dr.Read())
                       {
                            model = new UserDlyFormsInfo();
                            model.FormName = MySqlHelperUtil.GetString(dr, "FormName");
                            model.PrinterName = MySqlHelperUtil.GetString(dr, "PrinterName");
                            // Set directly instead of read, because the WHERE clause only lets
                            // rows with DeleteStatus 0 through.
                            model.DeleteStatus = 0;
                            model.DlyCorpId = MySqlHelperUtil.GetInt(dr, "DlyCorpId");
                            model.DlyCorpName = MySqlHelperUtil.GetString(dr, "Name");
                            model.DlyCorpTBCode = MySqlHelperUtil.GetString(dr, "TBCode");
                            model.DlyCorpPPCode = MySqlHelperUtil.GetString(dr, "PPCode");
                            model.MatchKeyword = MySqlHelperUtil.GetString(dr, "MatchKeyword");
                            model.UserFormId = MySqlHelperUtil.GetInt(dr, "UserFormId");
                            model.MdType = MySqlHelperUtil.GetInt(dr, "MdType");
                            model.IndexID = MySqlHelperUtil.GetInt(dr, "IndexID");
                            model.IsShowBottomLogo = MySqlHelperUtil.GetBoolean(dr, "IsShowBottomLogo");
                            model.IsShowTopLogo = MySqlHelperUtil.GetBoolean(dr, "IsShowTopLogo");
                            model.BranchCode = MySqlHelperUtil.GetString(dr, "BranchCode");
                            modelList.Add(model);
                       }
                       dr.Close();
                   }
               }
               catch (Exception e)
               { Logger.Error(e.ToString()); }
               return modelList;
        }

        /// <summary>
        /// Collects DlyCorp.TbId for every active non-Default form. The INNER JOIN drops forms
        /// without a matching carrier. Values of 0 or less are skipped, and no deduplication is
        /// done: two forms pointing at the same carrier add its TbId twice. The result has no set
        /// order, and it is empty on error.
        /// </summary>
        public List<long> GetTBCodes()
        {
            List<long> modelList = new List<long>();
            string strSql = "SELECT B.TbId FROM `UserDlyForms` A INNER JOIN `DlyCorp` B ON A.`DlyCorpId` = B.`CorpId` WHERE `FormName` <> 'Default' AND `DeleteStatus` = 0  ";
            try
            {
                using (MySqlDataReader dr = MySqlHelperUtil.ExecuteReader(DbAccess.BelrariaConnString, CommandType.Text, strSql))
                {
                    while (dr.Read())
                    {
                        long t = MySqlHelperUtil.GetInt64(dr, "TbId");
                        if (t > 0) modelList.Add(t);
                    }
                    dr.Close();
                }
            }
            catch (Exception e)
            {
                Logger.Error(e.ToString());
            }
            return modelList;
        }

        /// <summary>
        /// Replaces the active set with modelList. It first soft-deletes every non-Default row,
        /// then for each model either updates the existing row with that FormName (UpdateStatus
        /// when updataStatus is true, otherwise Update) or inserts a new one. The return value is
        /// the last step's result, or -1 as soon as the bulk delete, an existence check or an
        /// UpdateStatus fails. With an empty list, it returns the bulk delete's affected-row count.
        /// </summary>
        public int Reset(List<UserDlyFormsInfo> modelList, bool updataStatus)
        {
            int result = -1;
            bool exception = false;
            // The model argument is not read when deleteRank is 1, so null is passed. After this
            // call, every existing non-Default row has DeleteStatus 1. As a result, when Update is
            // called below, its oldModel.DeleteStatus == 1 branch applies whenever the IndexIDs
            // differ.
            result = Delete(null, 1);
            if (result == -1) return result;
            foreach (UserDlyFormsInfo model in modelList)
            {
                // A model name that appears twice in modelList is inserted the first time and then
                // found by this check the second time, so it is updated rather than inserted
                // again.
                result = Exsist(model);
                if (result == 1)
                {
                    if (updataStatus)
                    {
                        result = UpdateStatus(model);
                    }
                    else 
                    {
                       result = Update(model); 
                    }
                }
                else if (result == 0)
                {
                   result = Insert(model);
                }
                else
                {
                    // Exsist only returns -1 besides 0 and 1, so this is the path for a failed
                    // existence query.
                    exception = true;
                }
                // Update returning 0 (no row found) does not stop the loop. Insert and Update
                // throw rather than return -1, so their failures leave Reset as exceptions, not as
                // a -1 result.
                if (exception || result == -1)
                {
                    break;
                }
            }
            if (exception || result == -1) return -1;
            return result;
        }

        /// <summary>
        /// Inserts a row and returns its new UserFormId, which is also written back into
        /// model.UserFormId. The IndexID is computed here and model.IndexID is ignored. For
        /// example, if the highest active IndexID is 4, the new row gets 5. If no active
        /// non-Default rows exist, GetMaxIndex gives 0 and the row gets 1. For 'Default', maxIndex
        /// stays -1, so the row gets 0. The logo flags are not written.
        /// </summary>
        public int Insert(UserDlyFormsInfo model)
        {
            int maxIndex = -1;
            if (model.FormName != "Default") maxIndex = GetMaxIndex();

            MySqlParameter[] paramArray = new MySqlParameter[]{
				new MySqlParameter("@FormName", MySqlDbType.String, 0), 
				new MySqlParameter("@PrinterName", MySqlDbType.String, 0), 
				new MySqlParameter("@DeleteStatus", MySqlDbType.Int16), 
				new MySqlParameter("@DlyCorpId", MySqlDbType.Int64),
                new MySqlParameter("@MatchKeyword",MySqlDbType.String),
                new MySqlParameter("@MdType",MySqlDbType.Int32),
                new MySqlParameter("@IndexID",MySqlDbType.Int32),
                new MySqlParameter("@BranchCode", MySqlDbType.String,100)
			};
            int index = 0;
            paramArray[index++].Value = model.FormName;
            paramArray[index++].Value = model.PrinterName;
            paramArray[index++].Value = Convert.ToInt16(model.DeleteStatus);
            paramArray[index++].Value = model.DlyCorpId;
            paramArray[index++].Value = model.MatchKeyword;
            paramArray[index++].Value = model.MdType;
            paramArray[index++].Value = (++maxIndex);
            // A null BranchCode is stored as an empty string, not as NULL. Update applies the same
            // rule.
            paramArray[index++].Value = model.BranchCode ?? "";
            try
            {
                // The INSERT and SELECT LAST_INSERT_ID() are sent as one command, so the scalar
                // read back is the id generated by this insert on the same connection.
                string strSql = "INSERT INTO `UserDlyForms` (`FormName`, `PrinterName`, `DeleteStatus`, `DlyCorpId`,`MatchKeyword`,MdType,`IndexID`,`BranchCode`) VALUES (@FormName, @PrinterName, @DeleteStatus, @DlyCorpId,@MatchKeyword,@MdType,@IndexID,@BranchCode); SELECT LAST_INSERT_ID();";
                using (MySqlWriteLock l = DbAccess.GetMySqlWriteLock_MainDB())
                {
                    int modelId = Convert.ToInt32(MySqlHelperUtil.ExecuteScalar(DbAccess.BelrariaConnString, CommandType.Text, strSql, paramArray));
                    model.UserFormId = modelId;
                    return modelId;
                }
            }
            catch (Exception e)
            {
                Logger.Error(e.ToString());
                // Errors are logged and then rethrown, unlike most readers here, which swallow
                // them.
                throw e;
            }
        }
        
        /// <summary>
        /// Returns the highest IndexID among active non-Default rows. It returns 0 when there are
        /// none, when the scalar is null, when the value fails to parse, or when the query throws.
        /// Callers add 1 to this value, so an empty table and a failed query both produce position
        /// 1.
        /// </summary>
        public int GetMaxIndex()
        {
            string strSql = null;

            try
            {
                strSql = "SELECT `IndexID` FROM `userdlyforms` WHERE `DeleteStatus`=0 AND  `FormName` <> 'Default' ORDER BY `IndexID` DESC LIMIT 0, 1";
                object ma = MySqlHelperUtil.ExecuteScalar(DbAccess.BelrariaConnString, CommandType.Text, strSql);
                int maxIndex = 0;
                if (ma != null) int.TryParse(ma.ToString(), out maxIndex);
                return maxIndex;
            }
            catch (Exception e)
            {
                Logger.Error(e.ToString());
                return 0;
            }
        }

        /// <summary>
        /// Updates the row with model.FormName and returns the affected-row count. It returns 0
        /// when GetModel finds nothing, which also happens when that lookup fails. model.UserFormId
        /// is overwritten with the stored id. The IndexID only changes when a deleted, non-Default
        /// row is being revived with a different IndexID; in every other case, the stored position
        /// is kept.
        /// </summary>
        public int Update(UserDlyFormsInfo model)
        {
            int maxIndex = -1;
            // Computed before the row is revived, so the deleted row's own IndexID is not counted
            // among the active ones.
            if (model.FormName != "Default") maxIndex = GetMaxIndex();
            UserDlyFormsInfo oldModel = GetModel(model.FormName);
            if (oldModel == null) return 0;
            model.UserFormId = oldModel.UserFormId;

            MySqlParameter[] paramArray;

            // Revival case. For example, a row deleted at IndexID 2 and passed in with IndexID 0,
            // while the highest active IndexID is 5, is moved to 6, which puts it last in the
            // ordering. The passed model.IndexID value itself is never written.
            if (oldModel.DeleteStatus == 1 && oldModel.IndexID != model.IndexID && model.FormName != "Default")
            {
                paramArray = new MySqlParameter[]{
				new MySqlParameter("@PrinterName", MySqlDbType.String, 0), 
				new MySqlParameter("@DeleteStatus", MySqlDbType.Int16), 
				new MySqlParameter("@DlyCorpId", MySqlDbType.Int64),
                new MySqlParameter("@MatchKeyword",MySqlDbType.String),
                new MySqlParameter("@FormName",MySqlDbType.String),
                new MySqlParameter("@MdType",MySqlDbType.Int32),
                new MySqlParameter("@IndexID",MySqlDbType.Int32),                    
                new MySqlParameter("@IsShowTopLogo",MySqlDbType.Bit),
                new MySqlParameter("@IsShowBottomLogo",MySqlDbType.Bit),
                new MySqlParameter("@BranchCode", MySqlDbType.String,100)
			};
                paramArray[0].Value = model.PrinterName;
                paramArray[1].Value = Convert.ToInt16(model.DeleteStatus);
                paramArray[2].Value = model.DlyCorpId;
                paramArray[3].Value = model.MatchKeyword;
                paramArray[4].Value = model.FormName;
                paramArray[5].Value = model.MdType;
                paramArray[6].Value = (++maxIndex);
                paramArray[7].Value = model.IsShowTopLogo;
                paramArray[8].Value = model.IsShowBottomLogo;
                paramArray[9].Value = model.BranchCode ?? "";
               
                try
                {
                    string strSql = "Update `UserDlyForms` SET `PrinterName` = @PrinterName, `DeleteStatus` = @DeleteStatus ,`DlyCorpId` = @DlyCorpId ,`MatchKeyword`=@MatchKeyword,`MdType`=@MdType,`IndexID`=@IndexID,`IsShowTopLogo`=@IsShowTopLogo,`IsShowBottomLogo`=@IsShowBottomLogo,`BranchCode`=@BranchCode  WHERE `FormName` = @FormName ";
                    using (MySqlWriteLock l = DbAccess.GetMySqlWriteLock_MainDB())
                    {
                        return MySqlHelperUtil.ExecuteNonQuery(DbAccess.BelrariaConnString, CommandType.Text, strSql, paramArray);
                    }
                }
                catch (Exception e)
                {
                    Logger.Error(e.ToString());
                    throw e;
                }
            }

            // Common case: every editable column except IndexID is written, so the row keeps its
            // place in the ordering.
            paramArray = new MySqlParameter[]{
				new MySqlParameter("@PrinterName", MySqlDbType.String, 0), 
				new MySqlParameter("@DeleteStatus", MySqlDbType.Int16), 
				new MySqlParameter("@DlyCorpId", MySqlDbType.Int64),
                new MySqlParameter("@MatchKeyword",MySqlDbType.String),
                new MySqlParameter("@FormName",MySqlDbType.String),               
                new MySqlParameter("@MdType",MySqlDbType.Int32),                   
                new MySqlParameter("@IsShowTopLogo",MySqlDbType.Bit),
                new MySqlParameter("@IsShowBottomLogo",MySqlDbType.Bit),
                new MySqlParameter("@BranchCode", MySqlDbType.String,100)
			};
            paramArray[0].Value = model.PrinterName;
            paramArray[1].Value = Convert.ToInt16(model.DeleteStatus);
            paramArray[2].Value = model.DlyCorpId;
            paramArray[3].Value = model.MatchKeyword;
            paramArray[4].Value = model.FormName;
            paramArray[5].Value = model.MdType;
            paramArray[6].Value = model.IsShowTopLogo;
            paramArray[7].Value = model.IsShowBottomLogo;
            paramArray[8].Value = model.BranchCode ?? "";
            
            try
            {
                string strSql = "Update `UserDlyForms` SET `PrinterName` = @PrinterName, `DeleteStatus` = @DeleteStatus ,`DlyCorpId` = @DlyCorpId ,`MatchKeyword`=@MatchKeyword,`MdType`=@MdType,`IsShowTopLogo`=@IsShowTopLogo,`IsShowBottomLogo`=@IsShowBottomLogo,`BranchCode`=@BranchCode WHERE `FormName` = @FormName ";
                using (MySqlWriteLock l = DbAccess.GetMySqlWriteLock_MainDB())
                {
                    return MySqlHelperUtil.ExecuteNonQuery(DbAccess.BelrariaConnString, CommandType.Text, strSql, paramArray);
                }
            }
            catch (Exception e)
            {
                Logger.Error(e.ToString());
                throw e;
            }
        }

        /// <summary>
        /// Exchanges the positions of two forms in one transaction. For example, if model1 has
        /// IndexID 2 and model2 has IndexID 5, model1's row gets 5 and model2's row gets 2. It uses
        /// the IndexID values held in the objects, not the ones currently stored, so stale objects
        /// write stale positions. Commit is reached only if both updates return without throwing.
        /// </summary>
        public void SwapIndex(UserDlyFormsInfo model1, UserDlyFormsInfo model2)
        {
            try
            {
                using (MySqlWriteLock l = DbAccess.GetMySqlWriteLock_MainDB())
                {
                    MySqlTransaction trans = null;
                    using (MySqlConnection conn = new MySqlConnection(DbAccess.BelrariaConnString))
                    {
                        conn.Open();
                        trans = conn.BeginTransaction(IsolationLevel.ReadCommitted);
                        UpdateIndex(model1.UserFormId, model2.IndexID, trans);
                        UpdateIndex(model2.UserFormId, model1.IndexID, trans);

                        trans.Commit();
                    }
                } 
            }
            catch (Exception e)
            {
                Logger.Error(e.ToString());
                throw e;
            }
        }
        /// <summary>
        /// Writes model.IndexID to the row with model.UserFormId inside its own transaction. Unlike
        /// the two-model overload, it moves only one row, and nothing stops two rows from ending up
        /// with the same position.
        /// </summary>
        public void SwapIndex(UserDlyFormsInfo model)
        {
            try
            {
                using (MySqlWriteLock l = DbAccess.GetMySqlWriteLock_MainDB())
                {
                    MySqlTransaction trans = null;
                    using (MySqlConnection conn = new MySqlConnection(DbAccess.BelrariaConnString))
                    {
                        conn.Open();
                        trans = conn.BeginTransaction(IsolationLevel.ReadCommitted);
                        UpdateIndex(model.UserFormId, model.IndexID, trans);

                        trans.Commit();
                    }
                } 
            }
            catch (Exception e)
            {
                Logger.Error(e.ToString());
                throw e;
            }
        }

        /// <summary>
        /// Sets IndexID on the row with the given UserFormId, running on the connection of the
        /// supplied transaction, and returns the affected-row count. The row is matched by id
        /// rather than by name. The write lock is taken here as well as in the SwapIndex callers.
        /// </summary>
        public int UpdateIndex(int UserFormId, int IndexID, MySqlTransaction trans)
        {
            MySqlParameter[] paramArray = new MySqlParameter[]{
				new MySqlParameter("@IndexID", MySqlDbType.Int32), 
                new MySqlParameter("@UserFormId",MySqlDbType.Int32)
			};
            paramArray[0].Value = IndexID;
            paramArray[1].Value = UserFormId;
            try
            {
                string strSql = "Update `UserDlyForms` SET `IndexID` = @IndexID WHERE `UserFormId` = @UserFormId ";
                using (MySqlWriteLock l = DbAccess.GetMySqlWriteLock_MainDB())
                {
                    return MySqlHelperUtil.ExecuteNonQuery(trans, CommandType.Text, strSql, paramArray);
                }
            }
            catch (Exception e)
            {
                Logger.Error(e.ToString());
                throw e;
            }
        }
        
        /// <summary>
        /// Changes only DeleteStatus, DlyCorpId and MatchKeyword for the row with model.FormName.
        /// PrinterName, IndexID and the logo flags stay as stored. Reset uses this path so that a
        /// reactivated form keeps its printer and position. It returns the affected-row count, or
        /// -1 after logging an error instead of throwing.
        /// </summary>
        public int UpdateStatus(UserDlyFormsInfo model)
        {
            MySqlParameter[] paramArray = null;
            string strSql = null;
            paramArray = new MySqlParameter[]{
				
				new MySqlParameter("DeleteStatus", MySqlDbType.Int16), 
				new MySqlParameter("DlyCorpId", MySqlDbType.Int64),
                new MySqlParameter("MatchKeyword",MySqlDbType.String),
                new MySqlParameter("FormName",MySqlDbType.String)
			};
            paramArray[0].Value = Convert.ToInt16(model.DeleteStatus);
            paramArray[1].Value = model.DlyCorpId;
            paramArray[2].Value = model.MatchKeyword;
            paramArray[3].Value = model.FormName;

            strSql = "Update `UserDlyForms` SET `DeleteStatus` = @DeleteStatus, `DlyCorpId` = @DlyCorpId ,`MatchKeyword`=@MatchKeyword WHERE `FormName` = @FormName";

            try
            {
                using (MySqlWriteLock l = DbAccess.GetMySqlWriteLock_MainDB())
                {
                    return MySqlHelperUtil.ExecuteNonQuery(DbAccess.BelrariaConnString, CommandType.Text, strSql, paramArray);
                }
            }
            catch (Exception e)
            {
                Logger.Error(e.ToString());
                return -1;
            }
        }

        /// <summary>
        /// Soft-deletes the rows named formName by setting DeleteStatus to 1. It returns true even
        /// when no row matched, and false only when the update throws. IndexID is left alone;
        /// DeleteAfterOrder is what closes the gap in the ordering.
        /// </summary>
        public bool Delete(string formName)
        {
            MySqlParameter[] paramArray = null;
            string strSql = null;
            paramArray = new MySqlParameter[]{				
				new MySqlParameter("@DeleteStatus", MySqlDbType.Int16), 
				new MySqlParameter("@FormName", MySqlDbType.String)
			};
            paramArray[0].Value = Convert.ToInt16(1);
            paramArray[1].Value = formName;

            strSql = "Update `UserDlyForms` SET `DeleteStatus` = @DeleteStatus WHERE `FormName` = @FormName";

            try
            {
                using (MySqlWriteLock l = DbAccess.GetMySqlWriteLock_MainDB())
                {
                    MySqlHelperUtil.ExecuteNonQuery(DbAccess.BelrariaConnString, CommandType.Text, strSql, paramArray);
                }
                return true;
            }
            catch (Exception e)
            {
                Logger.Error(e.ToString());
                return false;
            }
        }

        /// <summary>
        /// Shifts every active non-Default row whose position is after IndexId up by one. For
        /// example, after the form at IndexID 3 is removed, active rows at 4 and 5 become 3 and 4,
        /// leaving no gap. Deleted rows and the Default row keep their values. It returns false
        /// only when the update throws.
        /// </summary>
        public bool DeleteAfterOrder(int IndexId)
        {
            MySqlParameter[] paramArray = null;
            string strSql = null;
            paramArray = new MySqlParameter[]{				
				new MySqlParameter("@IndexId", MySqlDbType.Int32)
			};
            paramArray[0].Value = IndexId;

            strSql = "Update `UserDlyForms` SET `IndexId` = `IndexId`-1 WHERE `IndexId` > @IndexId AND `DeleteStatus`=0 AND  `FormName` <> 'Default'";

            try
            {
                using (MySqlWriteLock l = DbAccess.GetMySqlWriteLock_MainDB())
                {
                    MySqlHelperUtil.ExecuteNonQuery(DbAccess.BelrariaConnString, CommandType.Text, strSql, paramArray);
                }
                return true;
            }
            catch (Exception e)
            {
                Logger.Error(e.ToString());
                return false;
            }

        }

        /// <summary>
        /// With deleteRank 0, it writes model.DeleteStatus to the rows named model.FormName, so it
        /// can restore a row as well as delete it. Any other deleteRank value soft-deletes every
        /// row except 'Default', and model is not read. It returns the affected-row count, or -1
        /// when the update throws.
        /// </summary>
        public int Delete(UserDlyFormsInfo model, int deleteRank)//0 Single 1 || 1 All
        {
            MySqlParameter[] paramArray = null;
            string strSql = null;
            if (deleteRank == 0)
            {
                paramArray = new MySqlParameter[]{				
				new MySqlParameter("DeleteStatus", MySqlDbType.Int16), 
				new MySqlParameter("FormName", MySqlDbType.String,0)
			};
                paramArray[0].Value = Convert.ToInt16(model.DeleteStatus);
                paramArray[1].Value = model.FormName;

                strSql = "Update `UserDlyForms` SET `DeleteStatus` = @DeleteStatus WHERE `FormName` = @FormName";
            }
            else
            {
                paramArray = new MySqlParameter[]{				
				new MySqlParameter("DeleteStatus", MySqlDbType.Int16)
			};
                paramArray[0].Value = Convert.ToInt16(1);
                strSql = "Update `UserDlyForms` SET `DeleteStatus` = @DeleteStatus WHERE `FormName` <> 'Default'";
            }
            try
            {
                using (MySqlWriteLock l = DbAccess.GetMySqlWriteLock_MainDB())
                {
                    return MySqlHelperUtil.ExecuteNonQuery(DbAccess.BelrariaConnString, CommandType.Text, strSql, paramArray);
                }
            }
            catch (Exception e)
            {
                Logger.Error(e.ToString());
                return -1;
            }
        }

        /// <summary>
        /// Reports whether any row, active or deleted, carries model.FormName: 1 if at least one
        /// row does, 0 if none does, and -1 if the query fails. Duplicate names still give 1. Reset
        /// branches on exactly these three values.
        /// </summary>
        public int Exsist(UserDlyFormsInfo model)
        {
            MySqlParameter[] paramArray = null;
            string strSql = null;
            paramArray = new MySqlParameter[]{
                new MySqlParameter("FormName",MySqlDbType.String,0)
            };
            paramArray[0].Value = model.FormName;
            strSql = "Select * From `UserDlyForms`  WHERE `FormName` = @FormName";

            try
            {
                using (MySqlDataReader dr = MySqlHelperUtil.ExecuteReader(DbAccess.BelrariaConnString, CommandType.Text, strSql, paramArray))
                {
                    int count = 0;
                    while (dr.Read())
                    {
                        count++;
                    }
                    dr.Close();
                    return count > 0 ? 1 : 0;
                }
            }
            catch (Exception e)
            {
                Logger.Error(e.ToString());
                return -1;
            }
        }

        /// <summary>
        /// Reads the 'Default' row, ignoring its DeleteStatus. Only the name, printer,
        /// DeleteStatus, MatchKeyword and MdType are filled; UserFormId, DlyCorpId, IndexID and the
        /// logo flags keep the object's defaults. It returns null when no such row exists or on
        /// error.
        /// </summary>
        public UserDlyFormsInfo GetDefaultPrinter()
        {
            UserDlyFormsInfo model = null;
            string strSql = "Select * From `UserDlyForms`  WHERE  `FormName` = 'Default'";
            try
            {
                using (MySqlDataReader dr = MySqlHelperUtil.ExecuteReader(DbAccess.BelrariaConnString, CommandType.Text, strSql))
                {
                    if (dr.Read())
                    {
                        model = new UserDlyFormsInfo();
                        model.FormName = MySqlHelperUtil.GetString(dr, "FormName");
                        model.PrinterName = MySqlHelperUtil.GetString(dr, "PrinterName");
                        model.DeleteStatus = MySqlHelperUtil.GetInt(dr, "DeleteStatus");
                        model.MatchKeyword = MySqlHelperUtil.GetString(dr, "MatchKeyword");
                        model.MdType = MySqlHelperUtil.GetInt(dr, "MdType");
                    }
                    dr.Close();
                    return model;
                }
            }
            catch (Exception e)
            {
                Logger.Error(e.ToString());
                return null;
            }
        }

        public UserDlyFormsInfo GetUnMatchPrinter()
        {
            UserDlyFormsInfo model = null;
            // IFNULL treats a NULL PrinterName the same as an empty one. LIMIT 1 without ORDER BY
            // returns any one matching active form, not necessarily the first in IndexID order.
            string strSql = "SELECT * FROM `UserDlyForms`  WHERE  IFNULL(`PrinterName`,'')='' AND `DeleteStatus` = 0 AND  `FormName` <> 'Default' LIMIT 1 ";
            try
            {
                using (MySqlDataReader dr = MySqlHelperUtil.ExecuteReader(DbAccess.BelrariaConnString, CommandType.Text, strSql))
                {
                    if (dr.Read())
                    {
                        model = new UserDlyFormsInfo();
                        model.FormName = MySqlHelperUtil.GetString(dr, "FormName");
                        model.PrinterName = MySqlHelperUtil.GetString(dr, "PrinterName");
                        model.DeleteStatus = MySqlHelperUtil.GetInt(dr, "DeleteStatus");
                        model.MatchKeyword = MySqlHelperUtil.GetString(dr, "MatchKeyword");
                        model.MdType = MySqlHelperUtil.GetInt(dr, "MdType");
                    }
                    dr.Close();
                    return model;
                }
            }
            catch (Exception e)
            {
                Logger.Error(e.ToString());
                return null;
            }
        }

        /// <summary>
        /// Finds any one active non-Default form whose DlyCorpId is 0 and returns it with the same
        /// fields as GetUnMatchPrinter plus the logo flags. It returns null when every active form
        /// has a carrier set, or on error.
        /// </summary>
        public UserDlyFormsInfo GetUnMatchDlyCorp()
        {
            UserDlyFormsInfo model = null;
            string strSql = "SELECT * FROM `UserDlyForms`  WHERE  DlyCorpId=0 AND `DeleteStatus` = 0 AND  `FormName` <> 'Default' LIMIT 1 ";
            try
            {
                using (MySqlDataReader dr = MySqlHelperUtil.ExecuteReader(DbAccess.BelrariaConnString, CommandType.Text, strSql))
                {
                    if (dr.Read())
                    {
                        model = new UserDlyFormsInfo();
                        model.FormName = MySqlHelperUtil.GetString(dr, "FormName");
                        model.PrinterName = MySqlHelperUtil.GetString(dr, "PrinterName");
                        model.DeleteStatus = MySqlHelperUtil.GetInt(dr, "DeleteStatus");
                        model.MatchKeyword = MySqlHelperUtil.GetString(dr, "MatchKeyword");
                        model.MdType = MySqlHelperUtil.GetInt(dr, "MdType");
                        model.IsShowBottomLogo = MySqlHelperUtil.GetBoolean(dr, "IsShowBottomLogo");
                        model.IsShowTopLogo = MySqlHelperUtil.GetBoolean(dr, "IsShowTopLogo");
              
                    }
                    dr.Close();
                    return model;
                }
            }
            catch (Exception e)
            {
                Logger.Error(e.ToString());
                return null;
            }
        }

        /// <summary>
        /// Looks up a form by exact name whatever its DeleteStatus and fills nearly every column,
        /// but not IndexID or the DlyCorp join fields. It returns null when nothing matches or on
        /// any error.
        /// </summary>
        public UserDlyFormsInfo GetUserKDFormInfo(string name)
        {
            UserDlyFormsInfo model = null;
            string strSql = "Select * From `UserDlyForms`  WHERE  `FormName` = @FormName";
            MySqlParameter[] paramerter = new MySqlParameter[]{
                 new MySqlParameter("@FormName",MySqlDbType.String,0)
            };
            paramerter[0].Value = name;
            try
            {
                using (MySqlDataReader dr = MySqlHelperUtil.ExecuteReader(DbAccess.BelrariaConnString, CommandType.Text, strSql, paramerter))
                {
                    if (dr.Read())
                    {
                        model = new UserDlyFormsInfo();
                        model.FormName = MySqlHelperUtil.GetString(dr, "FormName");
                        model.PrinterName = MySqlHelperUtil.GetString(dr, "PrinterName");
                        // DeleteStatus is read by converting the column's text rather than through
                        // the helper, so a value whose text does not parse as an integer throws,
                        // and the method returns null.
                        model.DeleteStatus = Convert.ToInt32(dr["DeleteStatus"].ToString());
                        model.DlyCorpId = MySqlHelperUtil.GetInt(dr, "DlyCorpId");
                        model.MatchKeyword = MySqlHelperUtil.GetString(dr, "MatchKeyword");
                        model.UserFormId = MySqlHelperUtil.GetInt(dr, "UserFormId");
                        model.MdType = MySqlHelperUtil.GetInt(dr, "MdType");
                        model.IsShowBottomLogo = MySqlHelperUtil.GetBoolean(dr,"IsShowBottomLogo");
                        model.IsShowTopLogo = MySqlHelperUtil.GetBoolean(dr, "IsShowTopLogo");
                        model.BranchCode = MySqlHelperUtil.GetString(dr, "BranchCode");
                    }
                    dr.Close();
                    return model;
                }

            }
            catch (Exception e)
            {
                Logger.Error(e.ToString());
                return null;
            }
        }

        /// <summary>
        /// Like GetUserKDFormInfo, but it only matches an active row and it adds the carrier's
        /// Name, TBCode and PPCode through a LEFT JOIN on DlyCorp. IndexID is not filled. If
        /// several active rows share the name, the loop keeps overwriting model, so the last row
        /// read is returned. It returns null when nothing matches or on error.
        /// </summary>
        public UserDlyFormsInfo GetDlyByName(string formName)
        {
            MySqlParameter[] paramArray = null;
            string strSql = null;
            paramArray = new MySqlParameter[]{
                new MySqlParameter("@FormName",MySqlDbType.String,0)
            };
            paramArray[0].Value = formName;
            UserDlyFormsInfo model = null;
            strSql = @"SELECT A.*,B.`Name`, B.`TBCode`, B.`PPCode` From `UserDlyForms` A Left JOIN `DlyCorp` B ON A.`DlyCorpId` = B.`CorpId` 
                WHERE A.`FormName` = @FormName AND `DeleteStatus` = 0";
            try
            {
                using (MySqlDataReader dr = MySqlHelperUtil.ExecuteReader(DbAccess.BelrariaConnString, CommandType.Text, strSql, paramArray))
                {
                    while (dr.Read())
                    {
                        model = new UserDlyFormsInfo();
                        model.FormName = MySqlHelperUtil.GetString(dr, "FormName");
                        model.PrinterName = MySqlHelperUtil.GetString(dr, "PrinterName");
                        model.DeleteStatus = MySqlHelperUtil.GetInt(dr, "DeleteStatus");
                        model.DlyCorpId = MySqlHelperUtil.GetInt(dr, "DlyCorpId");
                        model.DlyCorpName = MySqlHelperUtil.GetString(dr, "Name");
                        model.DlyCorpTBCode = MySqlHelperUtil.GetString(dr, "TBCode");
                        model.DlyCorpPPCode = MySqlHelperUtil.GetString(dr, "PPCode");
                        model.MatchKeyword = MySqlHelperUtil.GetString(dr, "MatchKeyword");
                        model.UserFormId = MySqlHelperUtil.GetInt(dr, "UserFormId");
                        model.MdType = MySqlHelperUtil.GetInt(dr, "MdType");
                        model.IsShowBottomLogo = MySqlHelperUtil.GetBoolean(dr, "IsShowBottomLogo");
                        model.IsShowTopLogo = MySqlHelperUtil.GetBoolean(dr, "IsShowTopLogo");
                        model.BranchCode = MySqlHelperUtil.GetString(dr, "BranchCode");
                    }
                    dr.Close();
                    return model;
                }
            }
            catch (Exception e)
            {
                Logger.Error(e.ToString());
                return null;
            }
     
        }

        /// <summary>
        /// Lists each active non-Default form together with its carrier's Name, codes,
        /// IsOnlineTB/IsOfflineTB flags and TbId. The INNER JOIN leaves out forms whose DlyCorpId
        /// matches no CorpId, including the unmatched ones that GetUnMatchDlyCorp finds. Unlike
        /// GetList, the result has no set order. It returns an empty list when nothing matches but
        /// null on error, so callers must check for null.
        /// </summary>
        public List<UserDlyFormDlyCorpInfo> GetUserDlyFormDlyCorpInfos()
        { 
            MySqlParameter[] paramArray = null;
            string strSql = null;
            // An empty parameter array, passed only to match the parameterised ExecuteReader call;
            // the query has no parameters.
            paramArray = new MySqlParameter[]{
                
            };
            List<UserDlyFormDlyCorpInfo> modelList = new List<UserDlyFormDlyCorpInfo>();
            UserDlyFormDlyCorpInfo model = null;
            // The columns are named without table prefixes, so each name must exist in only one of
            // the two tables for the query to run.
            strSql = "SELECT `UserFormId`,`FormName`,`PrinterName`,`DlyCorpId`,`MdType`,`Name`,`TBCode`,`PPCode`,`IsOnlineTB`,`IsOfflineTB`,`TbId` FROM userdlyforms t1 \r\nINNER JOIN dlycorp t2 ON t1.DlyCorpId=t2.CorpId WHERE t1.DeleteStatus=0 AND t1.FormName<>'Default'    ";

            try
            {
                using (MySqlDataReader dr = MySqlHelperUtil.ExecuteReader(DbAccess.BelrariaConnString, CommandType.Text, strSql, paramArray))
                {
                    while (dr.Read())
                    {
                        model = new UserDlyFormDlyCorpInfo();


                        model.UserFormId = MySqlHelperUtil.GetInt(dr, "UserFormId");
                        model.FormName = MySqlHelperUtil.GetString(dr, "FormName");
                        model.PrinterName = MySqlHelperUtil.GetString(dr, "PrinterName");
                        model.DlyCorpId = MySqlHelperUtil.GetInt(dr, "DlyCorpId");
                        model.MdType = MySqlHelperUtil.GetInt(dr, "MdType");
                        model.Name = MySqlHelperUtil.GetString(dr, "Name");
                        model.TBCode = MySqlHelperUtil.GetString(dr, "TBCode");
                        model.PPCode = MySqlHelperUtil.GetString(dr, "PPCode");
                        model.IsOnlineTB = MySqlHelperUtil.GetBoolean(dr, "IsOnlineTB");
                        model.IsOfflineTB = MySqlHelperUtil.GetBoolean(dr, "IsOfflineTB");
                        // TbId is read as a 64-bit value here too, the same as in GetTBCodes, but
                        // no filtering on positive values is done, so zero or negative ids come
                        // through.
                        model.TbId = MySqlHelperUtil.GetInt64(dr, "TbId");



                        modelList.Add(model);
                    }
                    dr.Close();
                    return modelList;
                }

            }
            catch (Exception e)
            {
                Logger.Error(e.ToString());
                return null;
            }
        }
   }
}
