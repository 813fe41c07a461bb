using System;

namespace TimezoneFunctions.Business_Objects {
    /// <summary>
    /// Business object for one line of the Windows to Olson name map.
    /// </summary>
    [Serializable()]
    public class WindowsToOlson_NameMap {
        public WindowsToOlson_NameMap(string olsonName, string windowsName) {
            _olsonName = olsonName;
            _windowsName = windowsName;
        }

        //Properties
        public string OlsonName { get { return _olsonName; } }
        public string WindowsName { get { return _windowsName; } }

        //Private Members
        private string _olsonName = string.Empty;
        private string _windowsName = string.Empty;
    }
}
