/*
 * Declares a read-only owner identifier for models that belong to a parent object.
 */
using System;
using evsaNor.Repository.Entities;

namespace landavik.Common.Models
{
    public interface IChildEntityModel
    {
        /// <summary>
        /// ИД владельца
        /// </summary>
        Guid ParentId { get; }
    }
}
