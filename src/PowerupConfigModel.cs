// The power-up table (src/Resources/Config/PowerupConfigData.json).
using TabTale;

public class PowerupConfigModel : ConfigModel<PowerupConfigData>
{
}
