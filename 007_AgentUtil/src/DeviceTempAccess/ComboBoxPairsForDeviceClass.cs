/*
 * Pairs display text (_Key) with the number (_Value) that each device type or status combo-box
 * entry passes on.
 */
namespace DeviceTempAccess
{
    public class ComboBoxPairsForDeviceClass
    {
        public string _Key { get; set; }
        public int _Value { get; set; }

        public ComboBoxPairsForDeviceClass(string _key, int _value)
        {
            this._Key = _key;
            this._Value = _value;
        }
    }
}
