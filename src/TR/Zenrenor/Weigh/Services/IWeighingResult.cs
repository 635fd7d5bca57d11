using TR.Zenrenor.Weigh.Models;

namespace TR.Zenrenor.Weigh.Services
{
    /// <summary>
    /// Receives a reading taken on the weighing screen when it was opened for another screen.
    /// </summary>
    public interface IWeighingResult
    {
        void OnWeighingResult(Weighing weighing);
    }
}
