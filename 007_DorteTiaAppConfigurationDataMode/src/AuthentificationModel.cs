/*
 * Plain property bag for a user id, password hash, salt and a raw type byte.
 */
using System;

namespace DorteTia.AppConfiguration.DataModel
{
	public class AuthentificationModel {
		public Guid UserId { get; set; }

		public string PasswordHash { get; set; }

		public string PasswordSalt { get; set; }

		public byte Type { get; set; }
	}
}
