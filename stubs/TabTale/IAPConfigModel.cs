// Replacement for the publisher SDK's in-app purchase table (src/Resources/Config/IAPConfigData.json): each
// purchase id with the price shown when the store gives none.
namespace TabTale
{
    public class IAPConfigData : IConfigData
    {
        public string id = "";
        public string price = "";

        public string GetId()
        {
            return id;
        }
    }

    public class IAPConfigModel : ConfigModel<IAPConfigData>
    {
    }
}
