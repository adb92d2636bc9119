/*
 * Result object holding a single long Id.
 */
namespace Recreation.CommonLibrary.Model
{
    public class ReturnFild
    {
        public long Id { get; set; }
    }
}
