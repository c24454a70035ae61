/*
 * The base for data models: each model is registered by its runtime type when constructed, and
 * Bind links the model's property names to a view. Bind reads an array of DataBind entries from a
 * JSON asset and stores one action per name. That action either writes the value into a Text found
 * under the view's root or calls a named method on the view. Subclasses push changes through
 * NotifyVisitor, and Bind itself pushes the current property values once at the end.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace RalsaLio
{
    public class Model 
    {
        public Model()
        {
            // Only the latest instance of each type is kept, so constructing a second one replaces
            // the first in GetModel.
            if (modelMap.ContainsKey(this.GetType()))
                modelMap.Remove(this.GetType());

            modelMap.Add(this.GetType(), this);
        }

        public static Model GetModel(Type type)
        {
            if (modelMap.ContainsKey(type))
                return modelMap[type];
            return null;
        }



        public enum BindTypes
        {
            Text,
            Method
        }
        public class DataBind
        {
            public string ProtertyName;
            public BindTypes bindType;
            public string UiRelativePath;
            public string MethodName;
            public string BindType
            {
                set
                {
                    // Lets JSON give the bind type by name; a name that is not a BindTypes member
                    // makes Enum.Parse throw.
                    bindType = (BindTypes)Enum.Parse(typeof(BindTypes), value);
                }
            }
        }
        private static Dictionary<Type, Model> modelMap = new Dictionary<Type, Model>();
        
        private Dictionary<string, Action<object>> binds = new Dictionary<string, Action<object>>();


        public virtual void Init() { }

        protected void NotifyVisitor(string name, object arg)
        {
            // Names with no bind are ignored.
            if(binds.ContainsKey(name))
            binds[name](arg);
        }

        public void Bind<T>(View<T> view, string jsonPath) where T : View<T>, new()
        {
            string jsonStr = Resources.Load<TextAsset>(jsonPath).text;
            DataBind[] datas = LitJson.JsonMapper.ToObject<DataBind[]>(jsonStr);
            for (int i = 0; i < datas.Length; i++)
            {
                DataBind data = datas[i];
                if (data.bindType == BindTypes.Text)
                {
                    if (binds.ContainsKey(data.ProtertyName))
                        binds.Remove(data.ProtertyName);
                    binds.Add(data.ProtertyName, (arg) =>
                      {
                          // When the view tests false, the action removes its own entry, so later
                          // notifications for that name do nothing.
                          if (view)
                          {
                              // Concatenating with an empty string turns a null value into empty
                              // text.
                              view.mRootGO.transform.Find(data.UiRelativePath).GetComponent<UnityEngine.UI.Text>().text = "" + arg;
                          }
                          else
                          {
                              binds.Remove(data.ProtertyName);
                          }
                      });
                }
                else if (data.bindType == BindTypes.Method)
                {
                    if (binds.ContainsKey(data.ProtertyName))
                        binds.Remove(data.ProtertyName);
                    binds.Add(data.ProtertyName, (arg) =>
                    {
                        if (view)
                        {
                            // The named method is looked up by reflection on every call and is
                            // passed the value as its one argument.
                            view.GetType().GetMethod(data.MethodName).Invoke(view, new object[] { arg });
                        }
                        else
                        {
                            binds.Remove(data.ProtertyName);
                        }
                    });
                }
            }
            //首次全刷新
            // Over a copy, since a bind of a destroyed view removes itself from binds.
            foreach (var item in new List<KeyValuePair<string, Action<object>>>(binds))
            {
                // Names that match no property are not pushed here, only when NotifyVisitor sends
                // them.
                if (this.GetType().GetProperty(item.Key) != null)
                {
                    var value = this.GetType().GetProperty(item.Key).GetValue(this, null);
                    item.Value(value);
                }
            }
        }
    }
}
