/*
 * Queries and updates one fixed SQL Server database for visit records, visitor details and
 * special-approval data, returning DataSets, row counts or a record count. Every method opens its
 * own connection from the stored connection string and disposes it before returning. The two
 * filtered record methods build the same WHERE clause from optional arguments: text filters become
 * SqlParameters and integer filters are written into the SQL as quoted literals. Each public query
 * sends its statement to one of the gettable overloads, which fill a DataSet. Exceptions are
 * passed to ErrorsAccess.Write, and the method returns null, -1 or 0 in place of a result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.SqlClient;

namespace DORTATEC.Integration
{
    public class HTSQLServerDB
    {
        /// <summary>
        /// Holds the server, user and password from the constructor, with the database name fixed;
        /// every method reads it to open a new connection.
        /// </summary>
        public string connectionString;

        public HTSQLServerDB(string strSQLServerIP, string strUserName, string strPassword)
        {
            connectionString = string.Format("server={0};database=ht_dail;uid={1};pwd={2};", strSQLServerIP,strUserName,strPassword);
        }

        /// <summary>
        /// Runs any SQL text as given and returns every result set it produces as a table in the
        /// DataSet; the adapter opens and closes the connection itself during Fill.
        /// </summary>
        public DataSet gettable(string strSQL)
        {
            try
            {
                using (SqlConnection conn = new SqlConnection(connectionString))
                {
                    using (SqlDataAdapter ad = new SqlDataAdapter(strSQL, conn))
                    {
                        DataSet ds = new DataSet();
                        // The timeout is in seconds, so long-running reports can take over half an
                        // hour before failing.
                        ad.SelectCommand.CommandTimeout = 2000;
                        ad.Fill(ds);
                        return ds;
                    }
                }
            }
            catch (Exception exception)
            {
                ErrorsAccess.Write(exception);
            }
            return null;
        }

        /// <summary>
        /// Same as the public overload, but binds the caller's SqlParameter objects to the select
        /// command, so SQL text built here can name them as @-placeholders.
        /// </summary>
        private DataSet gettable(string strSQL, List<SqlParameter> listParams)
        {
            try
            {
                using (SqlConnection conn = new SqlConnection(connectionString))
                {
                    using (SqlDataAdapter ad = new SqlDataAdapter(strSQL, conn))
                    {
                        DataSet ds = new DataSet();
                        ad.SelectCommand.CommandTimeout = 2000;
                        ad.SelectCommand.Parameters.AddRange(listParams.ToArray());
                        ad.Fill(ds);
                        return ds;
                    }
                }
            }
            catch (Exception exception)
            {
                ErrorsAccess.Write(exception);
            }
            return null;
        }

        /// <summary>
        /// Returns the row count reported by ExecuteNonQuery, which ADO.NET also sets to -1 for
        /// statements that change no rows, such as a SELECT; -1 is also returned when an exception
        /// is caught.
        /// </summary>
        public int ExecuteSQL(string strSQL)
        {
            try
            {
                using (SqlConnection conn = new SqlConnection(connectionString))
                {
                    using (SqlCommand cmd = new SqlCommand(strSQL, conn))
                    {
                        conn.Open();
                        return cmd.ExecuteNonQuery();                        
                    }
                }
            }
            catch (Exception exception)
            {
                ErrorsAccess.Write(exception);
            }
            return -1;
        }

        /// <summary>
        /// Counts visit records with the same filters as QueryHuiJianRecordByPage, for working out
        /// page totals; a failed query and zero matches both return 0.
        /// </summary>
        public int GetHuiJianRecordCount(string strDeptName, string strCRMName, string strCRMNumber, int iFuTingType, string strBeginDateTime, string strEndDateTime, int iHuiJianType, int iWindowIndex)
        {
            try
            {
                // Starting from 1=1 lets every optional filter be appended as " AND ..." whatever
                // the order or number of filters set.
                StringBuilder sbWhere = new StringBuilder("1=1");
                List<SqlParameter> listParams = new List<SqlParameter>();
                if (!string.IsNullOrEmpty(strDeptName))
                {
                    sbWhere.Append(" AND ([OwnlochusDict] =@DeptName)");
                    listParams.Add(new SqlParameter("@DeptName", strDeptName));
                }
                if (!string.IsNullOrEmpty(strBeginDateTime))
                {
                    sbWhere.Append(" AND [StartTime]>=@BeginDateTime");
                    // Midnight is appended to a date-only string, so it compares as the start of
                    // that day; a string with a time is passed as given.
                    listParams.Add(new SqlParameter("@BeginDateTime", strBeginDateTime.Contains(":") ? strBeginDateTime : strBeginDateTime + " 00:00:00"));
                }
                if (!string.IsNullOrEmpty(strEndDateTime))
                {
                    sbWhere.Append(" AND [StartTime]<=@EndDateTime");
                    // A date-only string ends at the last moment of that day that a datetime holds.
                    listParams.Add(new SqlParameter("@EndDateTime", strEndDateTime.Contains(":") ? strEndDateTime : strEndDateTime + " 23:59:59.997"));
                }
                if (!string.IsNullOrEmpty(strCRMName))
                {
                    // Spaces become wildcards, so a search for "A B" matches any name with A
                    // followed later by B.
                    strCRMName = strCRMName.Replace(' ', '%');
                    strCRMName = strCRMName.Replace('\u3000', '%');   //ascii=32->ascii=12288
                    sbWhere.Append(" AND ([UserName] LIKE '%' + @CRMName + '%')");
                    listParams.Add(new SqlParameter("@CRMName", strCRMName));
                }
                if (!string.IsNullOrEmpty(strCRMNumber))
                {
                    sbWhere.Append(" AND [CrmCode]=@CRMNumber");
                    listParams.Add(new SqlParameter("@CRMNumber", strCRMNumber));
                }
                // 1 and 2 match the stored flag as text, 3 matches records with no flag, and any
                // other value applies no filter.
                if (1 == iFuTingType || 2 == iFuTingType)
                {
                    sbWhere.Append(" AND [AppraiseFlag]='").Append(iFuTingType).Append("'");
                }
                else if (3 == iFuTingType)
                {
                    sbWhere.Append(" AND [AppraiseFlag] is null");
                }
                // A negative visit type or window index skips that filter; zero is a real value
                // and is filtered.
                if (iHuiJianType >= 0)
                {
                    sbWhere.Append(" AND [VisitType]='").Append(iHuiJianType).Append("'");
                }
                if (iWindowIndex >= 0)
                {
                    sbWhere.Append(" AND [WinSerialNo]='").Append(iWindowIndex).Append("'");
                }
                string strSQL = string.Format("SELECT COUNT(1) FROM [InterView_LRecord] WHERE {0};", sbWhere.ToString());
                DataSet ds = gettable(strSQL, listParams);
                // COUNT(1) always yields one row, so the check only guards against a null DataSet
                // from a failed query.
                if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                {
                    return Convert.ToInt32(ds.Tables[0].Rows[0][0].ToString());                    
                } 
            }
            catch (Exception exception)
            {
                ErrorsAccess.Write(exception);
            }
            return 0;
        }

        /// <summary>
        /// Returns one page of filtered records, newest StartTime first, with an extra UsedTime
        /// column; iPageIndex counts from zero.
        /// </summary>
        public DataSet QueryHuiJianRecordByPage(string strDeptName, string strCRMName, string strCRMNumber, int iFuTingType, string strBeginDateTime, string strEndDateTime, int iHuiJianType, int iWindowIndex, int iPageSize, int iPageIndex)
        {
            try
            {
                StringBuilder sbWhere = new StringBuilder("1=1");
                List<SqlParameter> listParams = new List<SqlParameter>();
                if (!string.IsNullOrEmpty(strDeptName))
                {
                    sbWhere.Append(" AND ([OwnlochusDict] =@DeptName)");
                    listParams.Add(new SqlParameter("@DeptName", strDeptName));
                }
                if (!string.IsNullOrEmpty(strBeginDateTime))
                {
                    sbWhere.Append(" AND [StartTime]>=@BeginDateTime");
                    // The begin value is sent as given, with no time of day added.
                    listParams.Add(new SqlParameter("@BeginDateTime", strBeginDateTime));
                }
                if (!string.IsNullOrEmpty(strEndDateTime))
                {
                    sbWhere.Append(" AND [StartTime]<=@EndDateTime");
                    // A date-only string ends at the last moment of that day that a datetime holds.
                    listParams.Add(new SqlParameter("@EndDateTime", strEndDateTime.Contains(":") ? strEndDateTime : strEndDateTime + " 23:59:59.997"));
                }
                if (!string.IsNullOrEmpty(strCRMName))
                {
                    strCRMName = strCRMName.Replace(' ', '%');
                    strCRMName = strCRMName.Replace('\u3000', '%');   //ascii=32->ascii=12288
                    sbWhere.Append(" AND ([UserName] LIKE '%' + @CRMName + '%')");
                    listParams.Add(new SqlParameter("@CRMName", strCRMName));
                }
                if (!string.IsNullOrEmpty(strCRMNumber))
                {
                    sbWhere.Append(" AND [CrmCode]=@CRMNumber");
                    listParams.Add(new SqlParameter("@CRMNumber", strCRMNumber));
                }
                if (1 == iFuTingType || 2 == iFuTingType)
                {
                    sbWhere.Append(" AND [AppraiseFlag]='").Append(iFuTingType).Append("'");
                }
                else if (3 == iFuTingType)
                {
                    sbWhere.Append(" AND [AppraiseFlag] is null");
                }
                if (iHuiJianType >= 0)
                {
                    sbWhere.Append(" AND [VisitType]='").Append(iHuiJianType).Append("'");
                }
                if (iWindowIndex >= 0)
                {
                    sbWhere.Append(" AND [WinSerialNo]='").Append(iWindowIndex).Append("'");
                }
                // Paging skips the first iPageSize * iPageIndex FlowIDs of the same ordering and
                // then takes iPageSize rows; with size 20 and index 2 it skips 40 and returns rows
                // 41 to 60, and index 0 gives TOP 0 so nothing is skipped. The WHERE text is used
                // twice, and both copies name the same parameters, so one parameter list serves
                // both. UsedTime joins the start as yyyy-mm-dd hh:mi, a tilde, the end as hh:mi,
                // and RecTimeLen divided by 60 in brackets.
                string strSQL = string.Format("SELECT TOP {1} *,CONVERT(varchar(16), StartTime, 120) + '~' + CONVERT(varchar(5), EndTime, 108)  + '[' + CAST(RecTimeLen/60 AS varchar)  + ']' AS UsedTime FROM [InterView_LRecord] WHERE ({0}) AND ([FlowID] NOT IN (SELECT TOP {2} [FlowID] FROM [InterView_LRecord] WHERE ({0}) ORDER BY [StartTime] DESC)) ORDER BY [StartTime] DESC;", sbWhere.ToString(), iPageSize, iPageSize * iPageIndex);
                return gettable(strSQL, listParams);
            }
            catch (Exception exception)
            {
                ErrorsAccess.Write(exception);
            }
            return null;
        }

        /// <summary>
        /// Takes a comma-separated list of visitor numbers and returns name, relation, Id and
        /// address for each match.
        /// </summary>
        public DataSet GetJiaShuInfo(string strJiaShuIDList)
        {
            try
            {
                // An empty string also passes this test, since LastIndexOf returns -1 and Length -
                // 1 is -1; Remove(-1) then throws, and the method returns null.
                if (strJiaShuIDList.LastIndexOf(',') == strJiaShuIDList.Length - 1)
                {
                    strJiaShuIDList = strJiaShuIDList.Remove(strJiaShuIDList.Length - 1);
                }
                // RemoveEmptyEntries drops the pieces left by doubled commas.
                string[] arrJiaShuIDs = strJiaShuIDList.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                List<SqlParameter> listParams = new List<SqlParameter>();
                List<string> listParamNames = new List<string>();
                // Each ID gets its own numbered parameter; for "3, 7," the query reads in
                // (@JiaShuID0,@JiaShuID1) with values "3" and "7", after trimming.
                for (int i = 0; i < arrJiaShuIDs.Length; i++)
                {
                    string strParamName = "@JiaShuID" + i;
                    listParamNames.Add(strParamName);
                    listParams.Add(new SqlParameter(strParamName, arrJiaShuIDs[i].Trim()));
                }
                // When no IDs remain, the IN list is empty, SQL Server rejects the statement, and
                // the gettable overload returns null.
                string strSQL = string.Format("select Name,Relation,Id,Address from VisitorInfo where VisitorNo in ({0});", string.Join(",", listParamNames));
                return gettable(strSQL, listParams);
            }
            catch (Exception exception)
            {
                ErrorsAccess.Write(exception);
            }
            return null;
        }

        /// <summary>
        /// Looks up the special-approval details of one visit by joining its record to the meeting
        /// record whose FlowId equals the visit's SerialNo, only for rows with ServiceNo 2.
        /// </summary>
        public DataSet GetTePiInfo(string strHuiJianID)
        {
            try
            {
                string strSQL = "select m.VisitType,m.AllVisitorNo,m.TpVisitor,m.TpUnits,m.TpRatifier,m.TpOrganizer,m.Desp "
                    + " from LRecord l inner join " 
                    + " MeetRecord m on (l.ServiceNo=2 and l.SerialNo=M.FlowId)"
                    + "  where l.FlowID = @HuiJianID;";
                List<SqlParameter> listParams = new List<SqlParameter>();
                // A null ID is sent as an empty string instead of as a missing parameter value.
                listParams.Add(new SqlParameter("@HuiJianID", strHuiJianID ?? string.Empty));
                return gettable(strSQL, listParams);
            }
            catch (Exception exception)
            {
                ErrorsAccess.Write(exception);
            }
            return null;
        }
    }
}
