/*
 * Contract for rateable items: a settable rating count and sum, a read-only average that
 * implementers compute, and the ratings list.
 */
#region using

using System.Collections.Generic;
using System.Collections;

#endregion

namespace DalroNia.Application
{    
    public interface IRateable
    {
        #region properties

        int TotalRatings { get; set;}

        int RatingSum { get; set;}

        double RatingAverage { get;}

        IList Ratings{get;}

        #endregion
    }
}
