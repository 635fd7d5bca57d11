/*
 * Declares showing a simple alert message and showing inventories.
 */
namespace TR.Zenrenor.Weigh.Services
{
    public interface IDialogAlert
    {
        void showSimpleDialogAlert(string message);
        void showInventories();
    }
}
