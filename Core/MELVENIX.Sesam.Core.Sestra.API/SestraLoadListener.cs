/*
 * Indexes BEUSLO load cards two ways: by a (load id, element number) composite key to the list of
 * cards, and by load id to the element numbers it touches. StoreSifCard updates both maps together
 * and returns true only when it stored a card. The query methods read these maps, and
 * GetLoadsForElement joins them to gather every load on one element.
 */
using System;
using System.Collections.Generic;
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.DataTypes;
using MELVENIX.Sesam.Core.Workflow.Network;
namespace MELVENIX.Sesam.Core.Sestra.API
{
  
    public class SestraLoadListener
    {
        /// <summary>
        /// Lookups build fresh SifIndexTwo keys, so they find entries only if SifIndexTwo compares
        /// by value.
        /// </summary>
        private readonly Dictionary<ISifIndex, List<Beuslo>>  loadElementIdToBeuslo;
        /// <summary>
        /// An element number is appended once per stored card, so it can repeat within one load's
        /// list.
        /// </summary>
        private readonly Dictionary<int, List<int>> loadIdToElementId;
        private readonly ISestraElementCompletion instanceCompletion;



        public SestraLoadListener(ISestraElementCompletion instanceCompletion)
        {
            this.instanceCompletion = instanceCompletion ?? throw new ArgumentNullException(nameof(instanceCompletion));

            loadElementIdToBeuslo = new Dictionary<ISifIndex, List<Beuslo>>();
            loadIdToElementId = new Dictionary<int, List<int>>();
        }

        public bool StoreSifCard(string card_name, int[] sifRef, double[] dataValues ,bool lengthFirstDataSet=true)
        {

            switch (card_name)
            {
                // The match is exact and includes two trailing spaces; any other card name returns
                // false.
                case "BEUSLO  ":
                {
                        Beuslo card = new Beuslo();

                        // The flag chooses between the two Beuslo initializers for reading the raw
                        // data values.
                        if (lengthFirstDataSet)
                        {
                            card.Initialize(dataValues);
                        }
                        else
                        {
                            card.InitializeSif(dataValues);
                        }

                        
                        // Cards with Lotyp 3 are neither indexed nor counted, and the method
                        // returns false for them.
                        if (card.Lotyp != 3)
                        {
                            int loadId = sifRef[0];
                            int elementId = card.Elno;

                            SifIndexTwo elementCompositeId = new SifIndexTwo(loadId, elementId);

                            if (!loadElementIdToBeuslo.TryGetValue(elementCompositeId, out var listOfBeuslos))
                            {
                                listOfBeuslos = new List<Beuslo>();
                                loadElementIdToBeuslo[elementCompositeId] = listOfBeuslos;
                            }

                            listOfBeuslos.Add(card);


                           
                            if (!loadIdToElementId.TryGetValue(loadId, out var listOfElementIds))
                            {
                                listOfElementIds = new List<int>();
                                loadIdToElementId[loadId] = listOfElementIds;
                            }

                            listOfElementIds.Add(elementId);

                            Logger.LogInfo($"Stored BEUSLO data for load ID {loadId} on element {elementId}", true);
                            return true;
                        }
						// Reached only for Lotyp 3, falling through to the false return.
						break;
                }
            }

            return false;
        }

        // Method to get loads by composite key (loadId + elementId)
        public bool TryGetBeusloData(ISifIndex loadElementId, out List<Beuslo> beuslo)
        {
            return loadElementIdToBeuslo.TryGetValue(loadElementId, out beuslo);
        }

        // Method to get all registered load IDs
        public IEnumerable<int> GetRegisteredLoadIds()
        {
            return loadIdToElementId.Keys;
        }

        // Method to get element IDs for a given load
        public bool TryGetElementId(int loadId, out List<int> listOfElementIds)
        {
            var result= loadIdToElementId.TryGetValue(loadId, out listOfElementIds);
            if (!result)
            {
					// On a miss the caller still gets a non-null list holding a single 0, e.g. an
					// unknown load id 7 yields false and [0].
					listOfElementIds = new List<int>() { 0 } ;
					
				}

				return result;

          
		}

        // Method to get all Beuslo for a given element
        public Dictionary<int, List<Beuslo>> GetLoadsForElement( int internalElementId)
        {
            // Each load contributes its cards at most once, because the inner loop stops at the
            // first matching element number even if that number repeats.
            var result = new Dictionary<int, List<Beuslo>>();

            foreach (var mapping in this.loadIdToElementId)
            {
                var loadId = mapping.Key;

                foreach (var elementId in mapping.Value)
                {
                        if (elementId == internalElementId &&
                            loadElementIdToBeuslo.TryGetValue(new SifIndexTwo(loadId, internalElementId), out var loads))
                    {
                        if (!result.TryGetValue(loadId, out var loadsList))
                            {
                                loadsList = new List<Beuslo>();
                                result.Add(loadId, loadsList);
                            }

                        loadsList.AddRange(loads);
                        break;
                    }
                }
            }


            return result;
        }

        // Method to get the number of registered load/element combinations
        public int GetLoadCount()
        {
            // Counts distinct (load, element) keys, not cards, so two cards on the same load and
            // element count as one.
            return loadElementIdToBeuslo.Count;
        }

    }
}
