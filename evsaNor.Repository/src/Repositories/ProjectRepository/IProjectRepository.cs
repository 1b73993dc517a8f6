using System.Collections.Generic;
using evsaNor.Repository.Entities;
using evsaNor.Repository.Repositories.Base;

namespace evsaNor.Repository.Repositories.ProjectRepository
{
    /// <summary>
    /// Store of projects, with a filtered list.
    /// </summary>
    public interface IProjectRepository : ICRUDRepository<ProjectEntity>
    {
        List<ProjectEntity> GetProjects(GetProjectCriteria criteria);
    }
}
