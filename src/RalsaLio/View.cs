/*
 * Creates UI views tied to Unity scene objects and optionally configures them from a JSON
 * description of UIBind entries. A view's root is found in the scene, loaded asynchronously
 * through ResMgr, or instantiated from a prefab. Each factory sets the controller and root, then
 * calls Init. The factories that read a description call BindUI first, which uses reflection to
 * fill fields and send taps, clicks and drag events to methods named in the description. Show and
 * Hide record the wanted visibility so that an asynchronously loaded view takes the right state
 * when its root arrives.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using System.Reflection;
using LitJson;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace RalsaLio
{
	 /// <summary>
	 /// The self-referencing constraint lets the static factories build the concrete subclass with
	 /// new T() and return it typed as T.
	 /// </summary>
	 public class View<T> where T : View<T>, new()
    {
        /// <summary>
        /// Stays null for an asynchronously created view until its load callback runs.
        /// </summary>
        public GameObject mRootGO;
        public string hierachyPath;
        /// <summary>
        /// Filled by JsonMapper from the description; BindUI expects it to be non-null.
        /// </summary>
        public UIBind[] uiBinds;
        protected Controller controller;
		/// <summary>
		/// 同步创建的UI View对象不存在UIBind 描述文件 这个流程用于Singleton的UI创建流程
		/// </summary>
		public static T CreateWithoutUIBind(Controller controller, string hierachyPath)
		{
			T t = new T();
			t.controller = controller;
			// GameObject.Find only returns active objects, so an inactive root falls through to
			// the search below.
			t.mRootGO = GameObject.Find(hierachyPath);

			if (t.mRootGO == null)
			{
				if (hierachyPath == "Canvas")
				{
					t.mRootGO = GameObject.Find("Canvas");
				}
				else
				{
					// Strips the prefix and searches under the Canvas transform, which also
					// reaches inactive children; "Canvas/Shop/Panel" becomes "Shop/Panel", so the
					// path must start with "Canvas/".
					t.mRootGO = GameObject.Find("Canvas").transform.Find(hierachyPath.Substring("Canvas/".Length)).gameObject;
				}
			}
            t.Init();
			t.mRootGO.SetActive(false);
            return t;
		}

		/// <summary>
		/// 只创建UI View对象 不直接添加到UI层级树中
		/// </summary>
		public static T Create(Controller controller, string uiDefinePath)
		{
			TextAsset textAsset = Resources.Load<TextAsset>(uiDefinePath);
			// JsonMapper fills the public fields hierachyPath and uiBinds; controller is set
			// afterwards.
			T t = JsonMapper.ToObject<T>(textAsset.text);
			t.controller = controller;
			t.mRootGO = GameObject.Find(t.hierachyPath);
			if (t.mRootGO == null)
			{
				// Splits at the last slash, so "Canvas/Shop/Panel" gives parent "Canvas/Shop" and
				// root "Panel"; the path needs a slash and the parent must be active.
				int idx = t.hierachyPath.LastIndexOf('/');
				string parentPath = t.hierachyPath.Substring(0, idx);
				string rootName = t.hierachyPath.Substring(idx + 1);
				t.mRootGO = GameObject.Find(parentPath).transform.Find(rootName).gameObject;
			}
			t.mRootGO.SetActive(false);
            // BindUI needs the resolved root, and Init runs last so it can use the bound fields.
            t.BindUI();
            t.Init();
			return t;
		}
       
		public static T AsyncCreate(Controller controller, string resPath)
		{
			T t = new T();
			t.controller = controller;
			// Returns before loading finishes; Show or Hide called in the meantime only set
			// isVisible, which the callback applies.
			UnitySingleton<ResMgr>.Instance.AsyncLoad(resPath, (go) =>
			{
				t.mRootGO = go;
				t.mRootGO.transform.SetParent(GameObject.Find("Canvas").transform, false);
                t.Init();
				// Applies the visibility requested before the load completed; with no request
				// isVisible is false and the view is hidden.
				if (t.isVisible)
				{
					t.Show();
				}
				else
				{
					t.Hide();
				}
			});
			return t;
		}

		public static T AsyncCreate(Controller controller, string parent, string resPath)
		{
			T t = new T();
			t.controller = controller;
			UnitySingleton<ResMgr>.Instance.AsyncLoad(resPath, (go) =>
			{
				t.mRootGO = go;
				t.mRootGO.transform.SetParent(GameObject.Find(parent).transform, false);
                t.Init();
				if (t.isVisible)
				{
					t.Show();
				}
				else
				{
					t.Hide();
				}
			});
			return t;
		}

		public static T AsyncCreateWithUIBind(Controller controller, string resPath, string uiDefinePath)
		{
			TextAsset textAsset = Resources.Load<TextAsset>(uiDefinePath);
			T t = JsonMapper.ToObject<T>(textAsset.text);
			t.controller = controller;
			UnitySingleton<ResMgr>.Instance.AsyncLoad(resPath, (go) =>
			{
				t.mRootGO = go;
                if (t.mRootGO == null)
                {
                    Debug.Log(333333);
                }
				// Passing false keeps the prefab's local layout relative to the Canvas rather than
				// its world position.
				t.mRootGO.transform.SetParent(GameObject.Find("Canvas").transform, false);
                t.BindUI();
                t.Init();
				if (t.isVisible)
				{
					t.Show();
				}
				else
				{
					t.Hide();
				}
			});
			return t;
		}

		/// <summary>
		/// Unlike the other factories, this leaves the root active and does not change isVisible.
		/// </summary>
		public static T CreateByPrefab(Controller controller, string uiPrefabPath, string parentPath)
		{
			T t = new T();
			t.mRootGO = MonoBehaviour.Instantiate(Resources.Load<GameObject>(uiPrefabPath));
			t.mRootGO.transform.SetParent(GameObject.Find(parentPath).transform, false);
			t.controller = controller;
			t.Init();
			return t;
		}

		protected virtual void Init()
		{
	
		}

		/// <summary>
		/// 绑定UI组件
		/// </summary>
		private void BindUI()
		{
			for (int i = 0; i < uiBinds.Length; i++)
			{
				UIBind bind = uiBinds[i];
				// The word "root" binds the view's own root; any other path is searched below it.
				GameObject go = bind.relativePath == "root" ? mRootGO : mRootGO.transform.Find(bind.relativePath).gameObject;
				Type type = this.GetType();
				if (bind.fieldName != null)
				{
					// GetField by name alone finds only public fields, so the target must be
					// public and accept a GameObject.
					type.GetField(bind.fieldName).SetValue(this, go);
				}

				if (bind.method == Method.Tap)
				{
					Singleton<InputManager>.Instance.AddTapListener(go, (gesture) =>
					{
						// The method is looked up by name on every tap and receives the gesture.
						MethodInfo methodInfo = type.GetMethod(bind.methodName);
						methodInfo.Invoke(this, new object[] { gesture });
					});
				}
				else if (bind.method == Method.Click)
				{
					Button button = go.GetComponent<Button>();
					if (!button)
					{
						button = go.AddComponent<Button>();
					}
					button.onClick.AddListener(() =>
					{
						MethodInfo methodInfo = type.GetMethod(bind.methodName);
						// Click handlers receive the bound GameObject as their single argument.
						methodInfo.Invoke(this, new object[] { go });
					});
				}
				else if (bind.method == Method.Get)
				{
					// Get entries only assign the field above.
					continue;
				}
				else if (bind.method == Method.BeginDrag)
				{
					// An existing EventTrigger is reused, so several drag bindings on one object
					// share one component.
					EventTrigger eventTrigger = go.GetComponent<EventTrigger>();
					if (!eventTrigger)
					{
						eventTrigger = go.AddComponent<EventTrigger>();
					}
					EventTrigger.Entry entry = new EventTrigger.Entry()
					{
						eventID = EventTriggerType.BeginDrag
					};
					entry.callback.AddListener((eventData) =>
					{
						MethodInfo methodInfo = type.GetMethod(bind.methodName);
						methodInfo.Invoke(this, new object[] { eventData });
					});
					eventTrigger.triggers.Add(entry);
				}
				else if (bind.method == Method.Drag)
				{
					EventTrigger eventTrigger = go.GetComponent<EventTrigger>();
					if (!eventTrigger)
					{
						eventTrigger = go.AddComponent<EventTrigger>();
					}
					EventTrigger.Entry entry = new EventTrigger.Entry()
					{
						eventID = EventTriggerType.Drag
					};
					entry.callback.AddListener((eventData) =>
					{
						MethodInfo methodInfo = type.GetMethod(bind.methodName);
						methodInfo.Invoke(this, new object[] { eventData });
					});
					eventTrigger.triggers.Add(entry);
				}
				else if (bind.method == Method.EndDrag)
				{
					EventTrigger eventTrigger = go.GetComponent<EventTrigger>();
					if (!eventTrigger)
					{
						eventTrigger = go.AddComponent<EventTrigger>();
					}
					EventTrigger.Entry entry = new EventTrigger.Entry()
					{
						eventID = EventTriggerType.EndDrag
					};
					entry.callback.AddListener((eventData) =>
					{
						MethodInfo methodInfo = type.GetMethod(bind.methodName);
						methodInfo.Invoke(this, new object[] { eventData });
					});
					eventTrigger.triggers.Add(entry);
				}

			}
		}

		protected virtual void UpdateView()
		{

		}

        /// <summary>
        /// Redraws immediately, whether or not the view is visible.
        /// </summary>
        public void SetDirty()
        {
            UpdateView();
        }

		/// <summary>
		/// Requested visibility, kept apart from the root's active flag.
		/// </summary>
		private bool isVisible;

		public void Show()
		{
			isVisible = true;
			
			if(mRootGO != null)
			{
				// Content is refreshed before activation, so the view appears already filled.
				UpdateView();
				mRootGO.SetActive(true);
			}
		}

		public void Hide()
		{
			isVisible = false;
			if (mRootGO != null)
			{
				mRootGO.SetActive(false);
			}
		}

		public virtual void Destroy()
		{
            GameObject.Destroy(mRootGO);
		}

        public bool IsVisible()
        {
            // Needs mRootGO set; before an async load completes it can differ from isVisible.
            return mRootGO.activeSelf;
        }

		protected void SendMessage(string name, params object[] objs)
		{
			Singleton<MessageManager>.Instance.SendMessage(name, objs);
		}


		/// <summary>
		/// Views compare by root, using Unity's GameObject equality, so two views sharing a root
		/// are equal and a view whose root was destroyed equals null.
		/// </summary>
		public static bool operator ==(View<T> x, View<T> y)
		{
			GameObject left = null;
			GameObject right = null;
			// object.Equals avoids calling this operator recursively.
			if(!object.Equals(x, null))
			{
				left = x.mRootGO;
			}
			if(!object.Equals(y, null))
			{
				right = y.mRootGO;
			}
			return left == right;
		}

		public static bool operator !=(View<T> x, View<T> y)
		{
			return !(x == y);
		}

		public static implicit operator bool(View<T> exists)
		{
			// The cast makes != use this class's operator; the result is true only when the view
			// exists and its root is set and not destroyed.
			return exists != (View<T>)null && exists.mRootGO != null;
		}

		public override bool Equals(object obj)
		{
			// Equals and GetHashCode keep reference identity, unlike ==.
			return base.Equals(obj);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public void  BindData(Model model, string bindJsonPath)
		{
			// Passes this view, typed as T, together with the path to the model.
			model.Bind<T>(this, bindJsonPath);
		}

	}
}
