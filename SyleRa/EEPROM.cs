/*
 * Selects which EEPROM, CPU or DPU, a production-data or temperature call targets.
 */
namespace SyleRa
{
    public enum EEPROM
    {
        CPU,
        DPU,
    }
}
