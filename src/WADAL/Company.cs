/*
 * Reads and writes rows of the MySQL Company table for the Company model, opening a fresh
 * connection from the ConnectionString setting in every call. The single Fields list drives the
 * INSERT column list, the UPDATE SET clause and the SELECT column list, while SetParameters binds
 * one parameter per field under the same names, so a column added to Fields also needs a parameter
 * there and a reader line in Query. Add and Update share SetParameters; GetModel and GetList both
 * go through Query, each passing its own WHERE or ORDER BY suffix.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using MySqlConnector;

namespace QuasaLia.WADAL.Common
{
    /// <summary>
    /// 公司表 Company 的数据访问
    /// </summary>
    public class Company
    {
        /// <summary>
        /// Must stay comma-separated without spaces, because Add and Update build parameter names
        /// by replacing or splitting on commas; CompanyID is left out since Add reads it back
        /// through LAST_INSERT_ID.
        /// </summary>
        private const string Fields = "CompanyName,Description,GoalDescription,RewardDescription,Weibo,Status,Recommended,LogoPhoto,BannerPhoto,BackGround,ADPhoto,SquareLogoPhoto";

        private static MySqlConnection Open()
        {
            // The caller owns the open connection and disposes it through using.
            MySqlConnection conn = new MySqlConnection(ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString);
            conn.Open();
            return conn;
        }

        /// <summary>
        /// 增加一条数据，返回新的CompanyID
        /// </summary>
        public int Add(QuasaLia.WAModel.Common.Company model)
        {
            // Replace turns "CompanyName,Description,..." into "CompanyName,@Description,..." and
            // the leading @ covers the first name, giving VALUES(@CompanyName,@Description,...);
            // the SELECT in the same batch yields the new id.
            string sql = "INSERT INTO Company(" + Fields + ") VALUES(@" + Fields.Replace(",", ",@") + "); SELECT LAST_INSERT_ID();";
            using (MySqlConnection conn = Open())
            using (MySqlCommand cmd = new MySqlCommand(sql, conn))
            {
                SetParameters(cmd, model);
                // The id from the trailing SELECT is stored on the model as well as returned.
                model.CompanyID = Convert.ToInt32(cmd.ExecuteScalar());
                return model.CompanyID;
            }
        }

        /// <summary>
        /// 按CompanyID更新一条数据
        /// </summary>
        public bool Update(QuasaLia.WAModel.Common.Company model)
        {
            // Each field f becomes f=@f, giving for example
            // "CompanyName=@CompanyName,Description=@Description,..." followed by the key
            // condition.
            string sql = "UPDATE Company SET " + string.Join(",", Array.ConvertAll(Fields.Split(','), f => f + "=@" + f)) + " WHERE CompanyID=@CompanyID";
            using (MySqlConnection conn = Open())
            using (MySqlCommand cmd = new MySqlCommand(sql, conn))
            {
                SetParameters(cmd, model);
                cmd.Parameters.AddWithValue("@CompanyID", model.CompanyID);
                // False when the statement reports no affected rows, for example when no row has
                // this CompanyID.
                return cmd.ExecuteNonQuery() > 0;
            }
        }

        /// <summary>
        /// 得到一个对象实体，没有时返回null
        /// </summary>
        public QuasaLia.WAModel.Common.Company GetModel(int CompanyID)
        {
            List<QuasaLia.WAModel.Common.Company> list = Query("WHERE CompanyID=@CompanyID", new MySqlParameter("@CompanyID", CompanyID));
            // Only the first row is used; an unknown id gives an empty list and therefore null.
            return list.Count > 0 ? list[0] : null;
        }

        /// <summary>
        /// 按公司名称排序的全部公司
        /// </summary>
        public List<QuasaLia.WAModel.Common.Company> GetList()
        {
            return Query("ORDER BY CompanyName");
        }

        /// <summary>
        /// The where text is pasted into the SQL as is, so values belong in parameters rather than
        /// in the string; no rows gives an empty list, not null.
        /// </summary>
        private List<QuasaLia.WAModel.Common.Company> Query(string where, params MySqlParameter[] parameters)
        {
            List<QuasaLia.WAModel.Common.Company> list = new List<QuasaLia.WAModel.Common.Company>();
            using (MySqlConnection conn = Open())
            using (MySqlCommand cmd = new MySqlCommand("SELECT CompanyID," + Fields + " FROM Company " + where, conn))
            {
                cmd.Parameters.AddRange(parameters);
                using (MySqlDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        QuasaLia.WAModel.Common.Company model = new QuasaLia.WAModel.Common.Company();
                        model.CompanyID = Convert.ToInt32(reader["CompanyID"]);
                        // ToString turns a database NULL into an empty string, so these text
                        // properties are never null after a read.
                        model.CompanyName = reader["CompanyName"].ToString();
                        model.Description = reader["Description"].ToString();
                        model.GoalDescription = reader["GoalDescription"].ToString();
                        model.RewardDescription = reader["RewardDescription"].ToString();
                        model.Weibo = reader["Weibo"].ToString();
                        model.Status = reader["Status"].ToString();
                        // Unlike the text columns, a NULL here makes Convert.ToBoolean throw
                        // instead of yielding false.
                        model.Recommended = Convert.ToBoolean(reader["Recommended"]);
                        model.LogoPhoto = reader["LogoPhoto"].ToString();
                        model.BannerPhoto = reader["BannerPhoto"].ToString();
                        model.BackGround = reader["BackGround"].ToString();
                        model.ADPhoto = reader["ADPhoto"].ToString();
                        model.SquareLogoPhoto = reader["SquareLogoPhoto"].ToString();
                        list.Add(model);
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Binds every name in Fields; CompanyID is not bound here, so Update adds it itself.
        /// </summary>
        private static void SetParameters(MySqlCommand cmd, QuasaLia.WAModel.Common.Company model)
        {
            cmd.Parameters.AddWithValue("@CompanyName", model.CompanyName);
            cmd.Parameters.AddWithValue("@Description", model.Description);
            cmd.Parameters.AddWithValue("@GoalDescription", model.GoalDescription);
            cmd.Parameters.AddWithValue("@RewardDescription", model.RewardDescription);
            cmd.Parameters.AddWithValue("@Weibo", model.Weibo);
            cmd.Parameters.AddWithValue("@Status", model.Status);
            cmd.Parameters.AddWithValue("@Recommended", model.Recommended);
            cmd.Parameters.AddWithValue("@LogoPhoto", model.LogoPhoto);
            cmd.Parameters.AddWithValue("@BannerPhoto", model.BannerPhoto);
            cmd.Parameters.AddWithValue("@BackGround", model.BackGround);
            cmd.Parameters.AddWithValue("@ADPhoto", model.ADPhoto);
            cmd.Parameters.AddWithValue("@SquareLogoPhoto", model.SquareLogoPhoto);
        }
    }
}
