// Namespaces that Game_Dispatch.cs imports and takes nothing from; they only need to exist.
namespace Assets.Scripts.Game.Lasagna
{
}

namespace Assets.Scripts.Game.Lasagna.Signals
{
}
