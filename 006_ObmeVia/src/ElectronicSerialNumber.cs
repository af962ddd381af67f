/*
 * Holds one serial number entry as an integer key and a string value.
 */
namespace ObmeVia
{
    class ElectronicSerialNumber : IElectronicSerialNumber
    {
        public int Key   { get; set; }
        public string Value { get; set; }
    }
}
