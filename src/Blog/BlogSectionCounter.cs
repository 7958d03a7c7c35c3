using System;
using System.Collections.Generic;
using DalroNia.Common;

namespace DalroNia.Blog
{
	public class BlogSectionCounter : Counter
	{
		public override int ExecQueue()
		{
			//execute queue which count is increasable (ex, view count)
			Dictionary<int, int> increaseEntryKeyToCounts = base.DequeueIncreaseCounts(IncreasableCountTypes.EntryView);
			// Empty batches skip the provider call entirely.
			if (increaseEntryKeyToCounts != null && increaseEntryKeyToCounts.Count > 0)
				BlogDataProvider.Instance().SaveBlogSectionCounterQueue(increaseEntryKeyToCounts);


			//execute queue which count is re-calculable (ex, comment count)
			List<int> reCountKeys = base.DequeueReCounts();
			if (reCountKeys != null && reCountKeys.Count > 0)
				BlogDataProvider.Instance().ExecBlogSectionResetStatistics(reCountKeys);
			
			// Counts distinct keys handled, not the summed view increments inside the dictionary
			// values.
			return (increaseEntryKeyToCounts.Count + reCountKeys.Count);
		}
	}
}
