// The layout table (src/Resources/Config/LayoutConfigData.json).
using TabTale;

public class LayoutConfigModel : ConfigModel<LayoutConfigData>
{
}
