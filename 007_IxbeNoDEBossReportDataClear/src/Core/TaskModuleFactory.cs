/*
 * Builds the ITaskEntry for a task record according to TaskType. Type 0 loads a class from an
 * assembly file beside the executable, type 1 wraps a stored procedure, and any other type throws.
 * Assemblies are read once per file name and cached in a static dictionary shared by all callers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

using IxbeNo.DE.BossReport.DataClear.Model;
using IxbeNo.DE.BossReport.DataClear.Interface;

namespace IxbeNo.DE.BossReport.DataClear.Core
{
    /// <summary>  
    /// 得到对应的ITaskEntry实现类.  
    /// </summary>  
    public class TaskModuleFactory
    {
        /// <summary>
        /// Guards the cache. Keys are file names as given, so two spellings of one file would load
        /// it twice.
        /// </summary>
        private static object obj_Lock = new object();
        private static Dictionary<string, Assembly> dic_fileName_Assembly = new Dictionary<string, Assembly>();
        /// <summary>  
        /// 通过任务信息得到对应的ITaskEntry.  
        /// 任务类型可扩展根据任务类型不同返回不同的ITaskEntry.  
        /// </summary>  
        /// <param name="taskInfo">任务信息.</param>  
        /// <returns>ITaskEntry.</returns>  
        public static ITaskEntry Instance(TaskInfo taskInfo)
        {
            switch (taskInfo.TaskType)
            {
                case 0:
                    // This check must come first, because it loads and caches the assembly that
                    // the next line reads from the dictionary.
                    if (!InterfaceCanImplementation(taskInfo.ModuleFileName, taskInfo.ModuleInstanceName))
                        throw new Exception($" {taskInfo.ModuleInstanceName} 未实现Kingdee.K3.DE.BossReport.DataClear.Interface中接口ITaskEntry");
                    // Instance returns the created task object itself, not the DLLModuleTask
                    // wrapper.
                    return new DLLModuleTask(dic_fileName_Assembly[taskInfo.ModuleFileName], taskInfo.ModuleInstanceName).Instance();
                case 1:
                    if (string.IsNullOrEmpty(taskInfo.ExecProcedureName))
                        throw new Exception("存储过程名为空");
                    return new StoredProcedureTask(taskInfo.ExecProcedureName, taskInfo.TaskName);
                default:
                    throw new Exception("未知服务");
            }
        }
        /// <summary>  
        /// 校验DLL模块中的实例是否实现了Kingdee.K3.DE.BossReport.DataClear.Interface中的接口.  
        /// </summary>  
        /// <param name="fileName">DLL模块所在文件.</param>  
        /// <param name="InstanceName">DLL模块中实例名称.</param>  
        /// <returns>false：未实现，true：已实现</returns>  
        public static bool InterfaceCanImplementation(string fileName, string InstanceName)
        {
            if (string.IsNullOrEmpty(fileName))
                throw new Exception("文件名为空");

            string path = Path.Combine(Application.StartupPath, fileName);
            if (!File.Exists(path))
                throw new Exception($"文件{fileName}不存在根目录下");


            // Checked again inside the lock so that two threads racing on the same file load it
            // only once.
            if (!dic_fileName_Assembly.ContainsKey(fileName))
            {
                lock (obj_Lock)
                {
                     if(!dic_fileName_Assembly.ContainsKey(fileName))
                    dic_fileName_Assembly[fileName] = Assembly.Load(File.ReadAllBytes(path));
                }              

            }
            Type type = dic_fileName_Assembly[fileName].GetType(InstanceName);
            if (type == null) throw new Exception($"实例{InstanceName}不存在");
            // Returns false when the type exists but does not implement ITaskEntry; a missing type
            // throws instead.
            return typeof(ITaskEntry).IsAssignableFrom(type);
        }


    }
}
