/*
 * One configuration parameter, with its selectable values held as a nested list of
 * ConfigParamValue.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace dorrono.unity.Api.Dorrono360.Models
{
    [System.Serializable]
    [DataContractAttribute]
    public class ConfigParam
    {
        public string name;
        public string valuetype;
        public string category;
        /// <summary>
        /// The @ allows a field named with the keyword default, so it can match a JSON key of that
        /// name.
        /// </summary>
        public string @default;
        public List<ConfigParamValue> items;

        public ConfigParam()
        {
        }
    }
}
