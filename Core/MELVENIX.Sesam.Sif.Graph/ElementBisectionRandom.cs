using System;
using MELVENIX.Sesam.SifApi.Graph;
using System.Collections.Generic;

namespace MELVENIX.Sesam.Sif.Graph
{
    /// <summary>
    /// <para>
    /// Element bisection class
    /// The idea is to find a partition {A,R,B}, where A and B are the node sets and
    /// R the element separator between them to "find a nice ordering" of the adjacency
    /// structure where the nodes in A are connected to nodes in R and connected to B.
    /// </para>
    /// <para>
    /// The adjacency structure is traversed by some algorithm. Let C bound the number of
    /// nodes in A.
    /// </para>
    /// </summary>
    public class ElementBisectionRandom
    {
        public double ComputeAnElementBisectionRandom(
            int NumberOfNodes,
            Adjacency ElementNodeConnectivity, 
            out int numberOfNodesInA, 
            out int[] where)
        {
            // A fixed seed gives the same split on every run.
            var theRandomNumbers        = new Random(0);
            var numberOfElements        = ElementNodeConnectivity.NumberOfVertices;
            numberOfNodesInA           = RandomDivide(numberOfElements, out where, ref theRandomNumbers);
            var nodeElementConnectivity = new Adjacency(ElementNodeConnectivity, false, false);

            var averageSeparator = Helpers.ComputeNodeSeparator(where, nodeElementConnectivity, out List<int> theNodesInSeparator);

            return averageSeparator;
        }

        private int RandomDivide(    int numberOfElements, out int[] where, ref Random r)
        { 
            // Integer division; for 7 elements, 3 are moved to part 2.
            var  numOfElementsInA     = numberOfElements / 2;
            var  theNumberOfNodesInA  = new List<int>();
            var  counter              = 0;           
            var  permutedIndex        = new int[numberOfElements+1];
            Helpers.RandomPermute(r, numberOfElements, permutedIndex, flag:1);
            var  inx                  = 0;
            where                     = new int[numberOfElements + 1];
            // Every element starts in part 1; index 0 stays 0 and is unused.
            for (int i = 1; i < where.Length; i++) where[i] = 1;
            for (int i = 0; i < numberOfElements; ++i)
            {
                int pindex;
                do
                {
                    // When the permutation is exhausted a new one is drawn so the search for an
                    // unmoved element continues.
                    if (inx == numberOfElements)
                    {
                        Helpers.RandomPermute(r, numberOfElements, permutedIndex, flag:0);
                        inx = 0;
                    }
                    pindex = permutedIndex[++inx];
                } while (where[pindex] != 1);

                where[pindex] = 2;
                theNumberOfNodesInA.Add(pindex);
                if (theNumberOfNodesInA.Count >= numOfElementsInA)
                {
                    counter = theNumberOfNodesInA.Count;
                    break;
                }
            }
            // Returns the number of elements moved to part 2, which stays 0 when there are fewer
            // than two elements.
            return counter;
        }
    }
}
