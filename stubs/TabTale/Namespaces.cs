// Replacement for the publisher SDK's namespaces that the game imports without using anything from them:
// each holds one internal marker type, as a namespace with no type does not reach another assembly.
namespace TabTale.Localization
{
    internal static class LocalizationNamespace
    {
    }
}

namespace TabTale.Internationalization
{
    internal static class InternationalizationNamespace
    {
    }
}

namespace TabTale.Services.Localization
{
    internal static class ServicesLocalizationNamespace
    {
    }
}

namespace TabTale.Social
{
    internal static class SocialNamespace
    {
    }
}

namespace TabTale.Plugins.Ads
{
    internal static class AdsNamespace
    {
    }
}

namespace TabTale.Published
{
    internal static class PublishedNamespace
    {
    }
}
