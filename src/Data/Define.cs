/*
 * Shared constants: the kinds of the total ranking (PVP, stage and summed stage).
 */
namespace Data
{
    public class Define
    {
        public enum TotalRanking
        {
            TYPE_PVP,
            TYPE_STATGE,
            TYPE_SUMSTAGE,
        }
    }
}
