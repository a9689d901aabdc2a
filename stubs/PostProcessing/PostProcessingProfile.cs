// Stand-in for Unity's Post Processing Stack v1 profile: effect settings kept as state.
namespace UnityEngine.PostProcessing
{
    public class ChromaticAberrationModel
    {
        /// <summary>
        /// Only intensity here; the package's settings structs carry further fields.
        /// </summary>
        public struct Settings { public float intensity; }
        public Settings settings;
    }

    public class GrainModel
    {
        public struct Settings { public float intensity; }
        public Settings settings;
    }

    public class VignetteModel
    {
        public struct Settings { public float intensity; }
        public Settings settings;
    }

    public class PostProcessingProfile : Object
    {
        public ChromaticAberrationModel chromaticAberration = new ChromaticAberrationModel();
        public GrainModel grain = new GrainModel();
        public VignetteModel vignette = new VignetteModel();
    }
}
