/*
 * Works out which incoming service assignments, and which of their barcodes, still have to be
 * reported, by comparing them with the assignments already recorded. An incoming assignment
 * matches an existing one when the service numbers are equal and the existing AssignmentType
 * passes Has for the incoming type. If there is no match, the assignment is reported with all its
 * barcodes. A fully assigned match is reported again in full. Any other match carries only the
 * barcodes the existing one lacks, and is dropped if there are none.
 */
using System.Collections.Generic;
using System.Linq;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Libraries.Utilities;
using JalvaNex.Libraries.Utilities.Extensions;

namespace PelviDor.Mobile.Business.Logic.Assignment
{
	public static class AssignmentTypeExtensions
    {
		/// <summary>
		/// The result keeps the order of assignments. existingAssignments is searched again for
		/// every incoming item, so it should be a materialised collection.
		/// </summary>
		internal static List<AssignmentTypeBase.NewAssignment> GetNewAssignments(this IAssignmentType assignmentType,
                                                                                 IEnumerable<ServiceAssignment> existingAssignments,
                                                                                 IEnumerable<ServiceAssignment> assignments )
        {
            var newAssignments = new List<AssignmentTypeBase.NewAssignment>();

            foreach (var assignment in assignments)
            {
                var foundAssignment =
                    existingAssignments.FirstOrDefault(e => e.ServiceNumber == assignment.ServiceNumber && e.AssignmentType.Has(assignment.AssignmentType));

                if (foundAssignment == null)
                {
                    newAssignments.Add(new AssignmentTypeBase.NewAssignment
                    {
                        Assignment = assignment,
                        Barcodes = assignment.Barcodes
                    });
                }
                else
                {
                    // A fully assigned shipment is always reported again, with the scanned barcodes.
                    if (assignment.AssignedVolumes == assignment.TotalVolumes)
                    {
                        newAssignments.Add(new AssignmentTypeBase.NewAssignment
                        {
                            Assignment = assignment,
                            Barcodes = assignment.Barcodes
                        });
                    }
                    else
                    {
                        // Except yields distinct values, so incoming {A, B, B, C} against existing
                        // {A} gives {B, C}.
                        var unregisteredBarcodes = assignment.Barcodes.Except(foundAssignment.Barcodes)
                                                                      .ToList();
                        // A partial assignment with no new barcodes produces no entry at all.
                        if (unregisteredBarcodes.Any())
                        {
                            newAssignments.Add(new AssignmentTypeBase.NewAssignment
                            {
                                Assignment = assignment,
                                Barcodes = unregisteredBarcodes
                            });
                        }
                    }
                }
            }

            return newAssignments;
        }
    }
}
