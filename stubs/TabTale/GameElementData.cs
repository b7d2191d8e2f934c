// Replacement for the publisher SDK's game elements: a typed amount of something (a currency, an item, a
// progress state) used for costs, restrictions, rewards and progress.
namespace TabTale
{
    public enum GameElementType
    {
        Currency,
        Item,
        State,
        VirtualCurrency
    }

    public enum Currency
    {
        SOFT,
        HARD,
        Tests
    }

    public class GameElementData
    {
        public GameElementType type;
        public string key = "";
        public int value;

        public GameElementData()
        {
        }

        public GameElementData(GameElementType type, string key, int value)
        {
            this.type = type;
            this.key = key;
            this.value = value;
        }
    }
}
