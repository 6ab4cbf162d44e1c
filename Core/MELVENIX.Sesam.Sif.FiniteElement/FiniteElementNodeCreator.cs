using System;
using System.Collections.Generic;

using MELVENIX.Sesam.SifApi.AnalysisModel;
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.DataTypes;

namespace MELVENIX.Sesam.Sif.FiniteElement;

/// <summary>
/// This static class provides nodal data from Sif data files
/// </summary>
public static class FiniteElementNodeCreator
{
    /// <summary>
    /// This method provides a finite element node data as GNODE, GCOORD, BNBCD and BNTRCOS lists
    /// </summary>
    /// <param name="nodeNumber">The node number</param>
    /// <param name="sifDataReader">The Sif data reader</param>
    /// <param name="geono">Key to the GELTH card (optional)</param>
    /// <param name="bndof">Key to the BNDOF card (optional)</param>
    /// <returns>The finite element node</returns>
    public static IFiniteElementNode GetFiniteElementNode(int nodeNumber, ISifDataReader sifDataReader, int geono = -1, int bndof = -1)
    {
        // This one key array is reused; only its first slot is overwritten for each later lookup,
        // and the other slots stay -1.
        long[] key = [nodeNumber, -1, -1];
        // Get one GNODE for one node number 
        var gnodeList = sifDataReader.ReadData("GNODE   ", key);

        // Get one GCOORD for one node number 
        var gcoordList = sifDataReader.ReadData("GCOORD  ", key);


        // A node needs exactly one GNODE and one GCOORD card; otherwise the method throws.
        if (gnodeList.Count == 1 && gcoordList.Count == 1)
        {
            // Get list of Bntrcos cards if the boundary conditions, bndof, were not equal to -1, otherwise create an empty list
            var listOfBntrcos = new List<INodalTransformation>();
            // Only positive keys are looked up, so the default -1 and also 0 mean no
            // transformation.
            if (bndof > 0)
            {
                key[0] = bndof;
                // Get BNDOF cards with key = bndof to acces actual nodal transformation descriptions
                var bndofList = sifDataReader.ReadData("BNDOF   ", key);
                // One BNDOF for one nodal key (given number if given BNDOF) 
                if (bndofList.Count == 1)
                {
                    // TransDis and TransRot on this card are the BNTRCOS keys for translational
                    // and rotational dofs.
                    var bndof1 = new Bndof(bndofList[0].Data, false);
                    // Get one BNTRCOS for one BNDOF key
                    key[0] = bndof1.TransDis;
                    var bntrcos = sifDataReader.ReadData("BNTRCOS ", key);
                    if (bntrcos.Count == 1)
                    {
                        // The nodal transformation matrix for all nodal degrees of freedoms
                        listOfBntrcos.Add(NodalTransformationFactory.Create(bntrcos[0].Data));
                        // When the two keys are equal, one card covers all dofs and a single entry
                        // is added, which the node stores under key 3. When they differ, two
                        // entries are added and stored under keys 1 and 2.
                        if (bndof1.TransDis != bndof1.TransRot)
                        {
                            // This is for nodes with translational (5 or 6) number of degrees of freedoms, Get second BNTRCOS for the given bntrcos key
                            key[0] = bndof1.TransRot;
                            // The nodal transformation matrix for rotational dofs if applicable
                            var bntrcosRot = sifDataReader.ReadData("BNTRCOS ", key);
                            if (bntrcosRot.Count == 1)
                            {
                                listOfBntrcos.Add(NodalTransformationFactory.Create(bntrcosRot[0].Data));
                            }
                            else
                            {
                                throw new ApplicationException(
                                    "FiniteElementModel.GetFiniteElementNode -- Errors in finite element node data structures: TransRot");
                            }
                        }
                    }
                    else
                    {
                        throw new ApplicationException(
                            "FiniteElementModel.GetFiniteElementNode -- Errors in finite element node data structures: TransDis");
                    }
                }
                else
                {
                    throw new ApplicationException(
                        "FiniteElementModel.GetFiniteElementNode -- Errors in finite element node data structures: Transformation");
                }
            }

            // When geono is positive the first GELTH card found is used; its count is not checked.
            if (geono > 0)
            {
                key[0] = geono;
                // Get one GELTH for one geono key
                var geltgList = sifDataReader.ReadData("GELTH   ", key);
                return FiniteElementNodeFactory.Create(NodalSpecificationFactory.Create(gnodeList[0].Data),
                    NodalCoordinatesFactory.Create(gcoordList[0].Data),
                    NodalThicknessFactory.Create(geltgList[0].Data), listOfBntrcos);
            }
            // Without geono the node has no thickness, and reading Thickness will throw.
            return FiniteElementNodeFactory.Create(NodalSpecificationFactory.Create(gnodeList[0].Data),
                NodalCoordinatesFactory.Create(gcoordList[0].Data), null, listOfBntrcos);
        }
        throw new ApplicationException(
            "FiniteElementModel.GetFiniteElementNode -- Errors in finite element node data structures: Element specification.");
    }
}
