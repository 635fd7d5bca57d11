/*
 * Hands file saving, id lookup and image retrieval to one data access instance created with each
 * repository. getImage takes the numeric id that getIdFile returns.
 */
using TR.Zenrenor.Weigh.Dao;
using TR.Zenrenor.Weigh.Models;

namespace TR.Zenrenor.Weigh.Repositories
{
    public class FileRepository
    {
        public FileDao FileDao = new FileDao();
        public void saveFile(Models.File file)
        {
            FileDao.saveFile(file);
        }
        public int getIdFile(Models.File file)
        {
            return FileDao.getIdFile(file);
        }

        public string getImage(int idFile)
        {
            return FileDao.getImage(idFile);
        }  
    }
}
