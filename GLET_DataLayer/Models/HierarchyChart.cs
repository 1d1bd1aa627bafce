/*
 * An ownership graph for one root LE, with entities as nodes and owner links as edges.
 */
using System.Collections.Generic;

namespace GLET_DataLayer.Models
{
    public class HierarchyChart
    {
        public List<LegalEntity> nodes { get; set; }
        public List<LEOwnership> links { get; set; }
    }
}
