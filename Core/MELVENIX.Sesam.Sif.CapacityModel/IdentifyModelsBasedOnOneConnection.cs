/*
 * Indexes a capacity model's plates, stiffeners and connections by Id into sorted dictionaries,
 * all filled once in the constructor. For every connection it pairs each child entity id with its
 * type and stores that list in CapacityModels under the connection Id. CapacityModels and
 * Connections therefore end up with identical keys.
 */
using System.Collections.Generic;
using System.Reflection.Metadata;
using System.Runtime.CompilerServices;

using MELVENIX.Sesam.Sif.Json;
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.DataTypes;
using MELVENIX.Sesam.SifApi.CapacityModel;

namespace MELVENIX.Sesam.Sif.CapacityModel
{
    public class IdentifyModelsBasedOnOneConnection
    {
        public IdentifyModelsBasedOnOneConnection(EntSGCMn theCapacityModel)
        {
            Plates = new SortedDictionary<int, EntPlate>();

            foreach (EntPlate plate in theCapacityModel.Plates)
            {
                // Add throws on a repeated Id, so ids must be unique within each collection.
                Plates.Add(plate.Id, plate);
            }

            Stiffeners = new SortedDictionary<int, EntStiffener>();
            foreach (EntStiffener stiffener in theCapacityModel.Stiffeners)
            {
                Stiffeners.Add(stiffener.Id, stiffener);
            }

            CapacityModels = new SortedDictionary<int, System.Collections.Generic.List<(int id, EntEntityType entType)>>();
            Connections = new SortedDictionary<int, EntConnection>();
            foreach (EntConnection connection in theCapacityModel.Connections)
            {
                // A connection must know about is child entities. Both id number and class type.

                System.Collections.Generic.List<int> eIds = connection.Entities;
                System.Collections.Generic.List<EntEntityType> eTypes = connection.EntityTypes;

                var fromModel = new System.Collections.Generic.List<(int id, EntEntityType entType)>();
                // The loop runs over eIds.Count, and entry i of both lists describes the same
                // child. Entities [4, 7] with types [t1, t2] give [(4, t1), (7, t2)].
                for (int index = 0; index < eIds.Count; index++)
                {
                    fromModel.Add((eIds[index], eTypes[index]));
                }

                // A repeated connection Id throws here, before Connections is touched.
                CapacityModels.Add(connection.Id, fromModel);
                Connections.Add(connection.Id, connection);
            }
        }

        public SortedDictionary<int, EntPlate> Plates { get; }
        public SortedDictionary<int, EntStiffener> Stiffeners { get; }
        public SortedDictionary<int, System.Collections.Generic.List<(int id, EntEntityType entType)>> CapacityModels { get; }

        public SortedDictionary<int, EntConnection> Connections { get; }
    }
}  
