// Stand-in for the Unity engine's legacy ParticleEmitter: src only declares a field of this type.
namespace UnityEngine
{
    public class ParticleEmitter : Component
    {
    }
}
