using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;

namespace Common
{
	/// <summary>
	/// A date licence: a type is licensed only while a licence file for it, named after the type
	/// and lying beside its assembly, names a date that has not passed.
	/// </summary>
	public class DateLicenseProvider : LicenseProvider
	{
		public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
		{
			string folder = Path.GetDirectoryName(new Uri(type.Assembly.CodeBase).LocalPath);
			string path = Path.Combine(folder, type.FullName + ".lic");
			if (!File.Exists(path))
				return null;
			DateTime expiry;
			string key = File.ReadAllText(path).Trim();
			if (!DateTime.TryParseExact(key, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out expiry)
				|| expiry < DateTime.Today)
				return null;
			return new DateLicense(key);
		}

		private class DateLicense : License
		{
			private string key;

			public DateLicense(string key)
			{
				this.key = key;
			}

			public override string LicenseKey
			{
				get { return key; }
			}

			public override void Dispose()
			{
			}
		}
	}
}
