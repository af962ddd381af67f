/*
 * Requests the device list, adding the wanted device types after the inherited elements.
 */
using System.Collections.Generic;
using Velrovo.Platform.Toolbox;
using Velrovo.UniConnect.Crown.ApiObjects;
using Velrovo.UniConnect.Crown.Requests;

namespace Velrovo.UniConnect.Crown.ApiParams
{
    public class DeviceParam : TimecodedParam<DeviceList>
    {
        public sealed override string RequestTagName => "deviceList";
        public List<string> DeviceTypes { get; set; } = new List<string>();

        public override string ToStringXml()
        {
            // All types go into one deviceTypes element via ToFlatString with a space; a null or
            // empty list omits the element.
            string deviceTypeString = DeviceTypes?.Count > 0 ? $"<deviceTypes>{DeviceTypes.ToFlatString(" ")}</deviceTypes>" : "";
            return base.ToStringXml() + deviceTypeString;
        }

    }
}
