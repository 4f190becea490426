namespace DorteTia.ClientSetup.Core
{
    /// <summary>
    /// Donnée qu'une étape d'installation remplit et qu'une étape suivante lit.
    /// </summary>
    public class InterStepData
    {
        public object Ref { get; set; }
    }
}
