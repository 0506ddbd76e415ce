/*
 * Holds one Company row as plain properties, each matching the table column of the same name, with
 * CompanyID as the row key; being Serializable, instances can be written by serializers that
 * require that attribute.
 */
using System;

namespace QuasaLia.WAModel.Common
{
    /// <summary>
    /// 公司
    /// </summary>
    [Serializable]
    public class Company
    {
        /// <summary>
        /// Zero on a new instance until Add stores the id returned by the database.
        /// </summary>
        public int CompanyID { get; set; }
        public string CompanyName { get; set; }
        public string Description { get; set; }
        public string GoalDescription { get; set; }
        public string RewardDescription { get; set; }
        public string Weibo { get; set; }
        public string Status { get; set; }
        public bool Recommended { get; set; }
        public string LogoPhoto { get; set; }
        public string BannerPhoto { get; set; }
        public string BackGround { get; set; }
        public string ADPhoto { get; set; }
        public string SquareLogoPhoto { get; set; }
    }
}
