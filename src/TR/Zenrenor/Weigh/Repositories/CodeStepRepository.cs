/*
 * Returns the code step list straight from a static data access call, unchanged.
 */
using System.Collections.Generic;
using TR.Zenrenor.Weigh.Dao;
using TR.Zenrenor.Weigh.Models;

namespace TR.Zenrenor.Weigh.Repositories
{
    public class CodeStepRepository
    {
        public List<CodeStep> getCodeStep()
        {
            return CodeStepDao.getCodeStep();
        }
    }
}
