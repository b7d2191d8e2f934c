// The visual style table (src/Resources/Config/VisualStyleConfigData.json).
using TabTale;

public class VisualStyleConfigModel : ConfigModel<VisualStyleConfigData>
{
}
