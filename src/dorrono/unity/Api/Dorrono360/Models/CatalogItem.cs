/*
 * One item of a catalog category, as returned by the category request; JSON parsing fills each
 * public field from its matching key.
 */
using System.Runtime.Serialization;

namespace dorrono.unity.Api.Dorrono360.Models
{
    [System.Serializable]
    [DataContractAttribute]
    public class CatalogItem
    {
        public string name;
        public string label;
        public string image;
        public string type;
        public string filename;
        public string configuration;

        public CatalogItem()
        {
        }
    }

}
