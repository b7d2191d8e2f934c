// The patron table (src/Resources/Config/PatronConfigData.json).
using TabTale;

public class PatronConfigModel : ConfigModel<PatronConfigData>
{
}
