/*
 * String-keyed dictionary of values of any type that adds no members of its own.
 */
using System.Collections.Generic;

namespace TORRARIO_PCServiceTool.DataTypes
{
    public class ProgramSettingsDictionary : Dictionary<string, object>
    {
    }
}
