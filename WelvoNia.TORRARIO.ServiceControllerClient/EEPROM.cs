/*
 * Picks the store that production-data and temperature-data service calls read or write.
 */
namespace WelvoNia.TORRARIO.ServiceControllerClient
{
    public enum EEPROM
    {
        CPU = 0,
        DPU = 1
    }
}
