/*
 * User and role rows; RUser fills role_name by joining roles.
 */
namespace GLET_DataLayer.Models
{
    public class LUser
    {
        public string user_id { get; set; }
        public string first_name { get; set; }
        public string last_name { get; set; }
        public string email { get; set; }
        public int? role_id { get; set; }
        public string role_name { get; set; }
        /// <summary>
        /// Plain text going in, which the database hashes on save; reads through RUser leave it
        /// null.
        /// </summary>
        public string password { get; set; }
    }

    public class LRoles
    {
        public int role_id { get; set; }
        public string role_name { get; set; }
    }
}
