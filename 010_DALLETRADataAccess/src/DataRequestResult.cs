/*
 * Holds a request's DataSet plus any instruction statuses added to it; the request counts as
 * completed only while no status has been added.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
namespace DALLETRA.DataAccess
{
    internal sealed class DataRequestResult : IDataRequestResult
    {
        private List<IDataInstructionStatus> m_statuses = new List<IDataInstructionStatus>();

        public DataRequestResult()
        { }

        public DataSet DataSet { get; set; }
        public bool Completed { get { return Statuses.Length == 0; } }
        /// <summary>
        /// ToArray builds a new array on each call, so callers cannot change the stored list
        /// through it.
        /// </summary>
        public IDataInstructionStatus[] Statuses { get { return m_statuses.ToArray(); } }

        public void Add(IDataInstructionStatus status)
        {
            m_statuses.Add(status);
        }
    }
}
