/*
 * A data holder for one UI binding: a path, a Method value set by name through methodType, a
 * method name and a field name.
 */
using System;
using UnityEngine;
namespace RalsaLio
{
    /// <summary>
    /// ui绑定数据类型
    /// </summary>
    public class UIBind
    {
        /// <summary>
        /// 该UI相对于Prefabs\UIRoot 的路径
        /// </summary>
        public string relativePath;
        public string methodType
        {
            set
            {
                // An unknown name makes Enum.Parse throw.
                method = (Method)Enum.Parse(typeof(Method), value);
            }
        }
        public Method method;
        public string methodName;
        /// <summary>
        ///  该UI相对于Prefabs\UIRoot 的路径下的组件
        /// </summary>
        public string fieldName;
    }
}
