/*
 * Manages user accounts and roles. Passwords are hashed in the database with pgcrypto's crypt and
 * a bcrypt salt, and reads never return the stored hash.
 */
using System.Collections.Generic;
using System.Linq;
using Dapper;
using GLET_DataLayer.Models;
using GLET_DataLayer.Utilities;

namespace GLET_DataLayer.Repositories
{
    public class RUser
    {
        /// <summary>
        /// Omits the password column and ends in a space, so callers append a where or an order by.
        /// </summary>
        private const string SelectUsers = @"select u.user_id, u.first_name, u.last_name, u.email, u.role_id, r.role_name
            from users u left join roles r on r.role_id = u.role_id ";

        private readonly SqlConnectionFactory scf;

        public RUser(SqlConnectionFactory scf)
        {
            this.scf = scf;
        }

        /// <summary>Inserts or updates the user by user_id; the password is stored hashed, and kept when none is given.</summary>
        public void UpdateUser(LUser user)
        {
            using (var c = scf.GetConnection())
            {
                // crypt of a null password yields null, so on update coalesce keeps the stored
                // hash, while a new user given no password is stored with a null one. A fresh salt
                // is drawn on each save.
                c.Execute(@"insert into users (user_id, first_name, last_name, email, role_id, password)
                    values (@user_id, @first_name, @last_name, @email, @role_id, crypt(@password, gen_salt('bf')))
                    on conflict (user_id) do update set first_name = excluded.first_name, last_name = excluded.last_name,
                    email = excluded.email, role_id = excluded.role_id, password = coalesce(excluded.password, users.password)", user);
            }
        }

        public List<LUser> GetAllUserList()
        {
            using (var c = scf.GetConnection())
            {
                return c.Query<LUser>(SelectUsers + "order by u.user_id").ToList();
            }
        }

        public LUser CheckUser(string username)
        {
            using (var c = scf.GetConnection())
            {
                // An exact match on user_id; null when there is none.
                return c.QueryFirstOrDefault<LUser>(SelectUsers + "where u.user_id = @username", new { username });
            }
        }

        /// <summary>Returns "" when changed, else a message.</summary>
        public string ChangePassword(string UserID, string Password)
        {
            using (var c = scf.GetConnection())
            {
                var changed = c.Execute("update users set password = crypt(@Password, gen_salt('bf')) where user_id = @UserID", new { UserID, Password });
                // Execute returns the affected row count, so 0 means there is no user with that
                // id.
                return changed == 0 ? "No user " + UserID + "." : string.Empty;
            }
        }

        public List<LRoles> GetRoles()
        {
            using (var c = scf.GetConnection())
            {
                return c.Query<LRoles>("select role_id, role_name from roles order by role_id").ToList();
            }
        }
    }
}
