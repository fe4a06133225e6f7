/*
 * Opens a MySQL connection from the "POSMySQL" connection string in the application config, then
 * runs text queries on a connection the caller passes in: List returns the rows as a DataTable,
 * and sqlExecute returns the affected-row count.
 */
using System.Configuration;
using System.Data;
using MySql.Data.MySqlClient;

namespace POSMySQL.POSControl
{
    public class CDBUtil
    {
        public MySqlConnection EstablishConnection()
        {
            MySqlConnection objConn = new MySqlConnection(ConfigurationManager.ConnectionStrings["POSMySQL"].ConnectionString);
            // The connection is returned already open, and the caller owns it and must close it.
            objConn.Open();
            return objConn;
        }

        public DataTable List(string strQuery, MySqlConnection objConn)
        {
            DataTable crDt = new DataTable();
            new MySqlDataAdapter(strQuery, objConn).Fill(crDt);
            return crDt;
        }

        public int sqlExecute(string strQuery, MySqlConnection objConn)
        {
            return new MySqlCommand(strQuery, objConn).ExecuteNonQuery();
        }
    }
}
