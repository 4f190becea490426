namespace DorteTia.AppConfiguration.DataRepository.Entities
{
    /// <summary>
    /// Row of the SETTING table: a key and its text value.
    /// </summary>
    public class SettingEntity
    {
        public string Id { get; set; }

        public string Value { get; set; }
    }
}
