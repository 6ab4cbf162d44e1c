/*
 * A section-level concept that points at a Table, opens that table's view, and reports the
 * referenced table as its only dependency.
 */
using System.Collections.Generic;

using GALDALOR.Commons.ModelCore;
using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.ConceptCore.ConceptModel;

using QuantityTypes;

namespace GALDALOR.Sesam.Commons.ConceptCore
{
	[RequiredParent(typeof(Section))]
	public class TableReference : ReferentialConcept<Table>, IOpenable
	{
		static TableReference()
		{
			ConceptAction.Register<TableReference>(LocalizationKeys.OpenTableView, x => x.Open(), x => x.CanOpen());
		}

		public TableReference()
		{
		}

		public TableReference(CompositeConcept parent, string name)
			: base(parent, name)
		{
		}

		protected override IEnumerable<object> GetDependencies()
		{
			yield return Reference.Value;
		}

		public void Open()
		{
			EventAggregator.Publish(new OpenDocumentViewMessage(Reference.Value));
		}

		public bool CanOpen()
		{
			// The registered action uses this check, so the action runs Open only when a table is
			// referenced.
			return Reference.HasValue;
		}

		private enum LocalizationKeys
		{
			OpenTableView,
		}
	}
}
