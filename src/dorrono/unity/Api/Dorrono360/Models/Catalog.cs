/*
 * Holds one catalog entry; JSON parsing fills its public fields from keys with the same names.
 */
using System.Runtime.Serialization;

namespace dorrono.unity.Api.Dorrono360.Models
{
    [System.Serializable]
    [DataContractAttribute]
    public class Catalog
    {
        public string name;
        public string label;
        public string image;

        public Catalog()
        {
        }
    }

}
