/*
 * Wraps a task class from a .NET assembly and creates it by class name through reflection. The
 * assembly can be given as raw bytes or as an already loaded assembly. Instance must be called
 * first; Run and the status query then forward to the object it created.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace IxbeNo.DE.BossReport.DataClear.Core
{
    public class DLLModuleTask : IxbeNo.DE.BossReport.DataClear.Interface.ITaskEntry
    {
        private Assembly m_Assembly;

        public Assembly DLLAssembly { get => m_Assembly;private set => m_Assembly = value; }
        private string ClassName;
        
        public DLLModuleTask(byte[] rawAssembly,string className)
        {
            m_Assembly = Assembly.Load(rawAssembly);
            this.ClassName = className;
        }

        public DLLModuleTask(Assembly assembly,string className)
        {
            m_Assembly = assembly;
            this.ClassName = className;
        }


        private Interface.ITaskEntry task;
        /// <summary>
        /// Each call creates a fresh object and replaces the stored one. CreateInstance needs a
        /// public parameterless constructor and gives null when no type has that name, so Run would
        /// then still throw.
        /// </summary>
        public Interface.ITaskEntry Instance()
        {
            try
            {
                task = (Interface.ITaskEntry)m_Assembly.CreateInstance(ClassName);
            }
            catch(Exception ex)
            {
                throw ex;
            }
            return task;
        }

        public void Run(Dictionary<string, object> dicExec_Name_Value)
        {
            if (task == null)
                throw new Exception("任务未实例化");
            task.Run(dicExec_Name_Value);
          
        }

        public Tuple<string, string, string> Get_Sate_LastRunTime_LastEx()
        {
            if (task == null)
                return new Tuple<string, string, string>("未实例化", string.Empty, "任务未实例化");
            return task.Get_Sate_LastRunTime_LastEx();
        } 
    }
}
