namespace DorteTia.AppConfiguration.DataModel
{
	/// <summary>
	/// Byte-backed with values from 100 up; a stored byte outside these values still casts
	/// without error.
	/// </summary>
	public enum ApiAccountType : byte
	{
		/// <summary>
		/// les accounts  qui peuvent accéder à l'Api metier
		/// </summary>
		Basic = 100,

		/// <summary>
		/// les accounts des services mef
		/// </summary>
		SuperMef = 101,

		/// <summary>
		/// les accounts de l'uploader
		/// </summary>
		Uploader = 102,

		/// <summary>
		/// les accounts remote des services mef
		/// </summary>
		Mef = 103
	}
}
