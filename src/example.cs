/*
 * Appends one colon-separated line to a fixed text file, recording the current time, the result of
 * a count query and five caller-supplied strings. ExampleDll.outPutToFile builds the line and
 * calls GetColumnValue, which runs the query through getData and takes the first cell of the first
 * row. getData swallows database errors, so a failed query leaves an empty field instead of
 * raising an exception. ExampleDll_New only creates an ExampleDll and forwards its arguments.
 */
using System;
using System.IO;
using System.Data;
using System.Data.Sql;
using System.Data.OleDb;
using System.Data.SqlClient;
namespace ExampleDll {
    public class ExampleDll {

        /// <summary>
        /// Returns false if opening or writing the file throws. A database failure still returns
        /// true, because getData never throws.
        /// </summary>
        public bool outPutToFile(string ConnectionString, 
                                 string Company_afrowid,
                                 string User_afrowid,
                                 string PrimaryKey,
                                 string MenuId,
                                 string Event){

            bool boolReturn = true;
            // Starting at null lets the finally block tell whether the file was opened and still
            // needs closing.
            StreamWriter sw = null;
           
            try{

                //Set the File Path.
                string filepath = @"C:\12345.txt";

                //Create the file.
                sw = new StreamWriter(filepath, true);
               

                //Write to the file.
                sw.WriteLine(DateTime.Now.ToString() + ":" + GetColumnValue("select count(*) from sy_obj", ConnectionString)+ ":"+Company_afrowid + ":" +User_afrowid+ ":" +PrimaryKey+ ":" +MenuId+ ":" +Event);
                
                //Close the file.
                sw.Flush();
                sw.Close();
                // Clearing the writer after a successful close keeps the finally block from
                // closing it a second time.
                sw = null;

            }catch(Exception){

                // The exception is not rethrown, so callers see only false.
                boolReturn = false;
                
            }finally{
                // Close the file if writing failed after it was opened; a second failure is dropped.
                if (sw != null) try { sw.Close(); } catch (Exception) { }
                sw = null;
            }
            
            return boolReturn;
        } 
   
        private DataTable getData(string Query, string ConnectionString) {
            DataTable oDataTable = new DataTable();
            SqlDataAdapter oSQLDataAdapter = null;
            SqlConnection oSQLConnection = null;
            SqlCommand oSQLCommand = null;
            try {
                oSQLConnection = new SqlConnection(ConnectionString);
                oSQLConnection.Open();
                oSQLCommand = oSQLConnection.CreateCommand();
                oSQLCommand.CommandText = Query;
                oSQLDataAdapter = new SqlDataAdapter(oSQLCommand);
                oSQLDataAdapter.Fill(oDataTable);

                // This runs only on success; if Open or Fill throws, the Dispose calls in finally
                // release the connection.
                oSQLConnection.Close();
            } catch (Exception) {
            }finally {
                if (oSQLDataAdapter != null) oSQLDataAdapter.Dispose();
                if (oSQLConnection != null) oSQLConnection.Dispose();
                if (oSQLCommand != null) oSQLCommand.Dispose();
                oSQLDataAdapter = null;
                oSQLConnection = null;
                oSQLCommand = null;
            }
            // On failure the table may be empty or partly filled, so callers cannot tell an error
            // from no rows.
            return oDataTable;
        }
    
        public string GetColumnValue(string strSql, string ConnectionString) {
            string strResult = "";
            DataTable dt = getData(strSql, ConnectionString);
            // An empty table gives "", and so does a DBNull first cell, because its ToString is
            // empty.
            if (dt.Rows.Count > 0) {
                strResult = dt.Rows[0][0].ToString();
            }
            return strResult;
        } 
    }
    
    
    
    public class ExampleDll_New {

        /// <summary>
        /// The bool result of outPutToFile is dropped, so a failed write goes unreported here.
        /// </summary>
        public void classInherit(string ConnectionString,
                                 string Company_afrowid,
                                 string User_afrowid,
                                 string PrimaryKey,
                                 string MenuId,
                                 string Event) {
                                    
            //Access the ExampleDll class
            ExampleDll objExampleDll = new ExampleDll();

            //Call a method inside ExampleDll class into the current class
            objExampleDll.outPutToFile(ConnectionString, Company_afrowid, User_afrowid, PrimaryKey, MenuId, Event);
            objExampleDll = null;
        }
    }
}
