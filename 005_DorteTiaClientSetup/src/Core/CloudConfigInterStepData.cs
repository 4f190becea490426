namespace DorteTia.ClientSetup.Core
{
    /// <summary>
    /// Ce que l'étape de récupération des informations de version transmet aux étapes suivantes.
    /// </summary>
    public class CloudConfigInterStepData
    {
        public InterStepData DorteTiaCurrentVersion { get; } = new InterStepData();

        public InterStepData VersionZipPath { get; } = new InterStepData();

        public InterStepData BaseId { get; } = new InterStepData();

        public InterStepData Fsv { get; } = new InterStepData();
    }
}
