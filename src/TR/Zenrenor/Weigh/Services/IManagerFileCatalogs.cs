/*
 * Declares importing and exporting catalogs, each with a file path.
 */
namespace TR.Zenrenor.Weigh.Services
{
    public interface IManagerFileCatalogs
    {
        void import(string pathFile);
        void export(string pathFile);
    }
}
