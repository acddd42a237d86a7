/*
 * One selectable value of a ConfigParam, read from an entry in that parameter's items array in the
 * JSON.
 */
using System.Runtime.Serialization;

namespace dorrono.unity.Api.Dorrono360.Models
{
    [System.Serializable]
    [DataContractAttribute]
    public class ConfigParamValue
    {
        public string name;
        public string image;
        public string id;

        public ConfigParamValue()
        {
        }
    }
}
