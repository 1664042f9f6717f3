/*
 * Exposes one fixed culture name as both a constant and a read-only property.
 */
using System.Xml.Serialization;

namespace GameConfig
{
	public static class ConfigData
	{
		public const string LANGUAGE_CULTURE_NAME = "en-US";
		public static string LanguageCultureName {
			get {
				return LANGUAGE_CULTURE_NAME;
			}
		}
	}
}
