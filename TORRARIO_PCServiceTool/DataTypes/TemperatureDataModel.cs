/*
 * Immutable set of three doubles, current, minimum and maximum, all fixed by the constructor.
 */
namespace TORRARIO_PCServiceTool.DataTypes
{
    public class TemperatureDataModel
    {
        public TemperatureDataModel(double current, double min, double max)
        {
            Current = current;
            Min = min;
            Max = max;
        }

        public double Current { get; }
        public double Min { get; }
        public double Max { get; }
        
    }
}
