/*
 * Builds a persistent UI canvas at startup with one child transform per view layer, registers
 * every concrete View type found by reflection, and then shows and closes views as coroutines. A
 * public ShowView overload finds a loader and passes it to the private ShowView. For the Main
 * layer, that method records history and starts ShowViewAsync. The coroutine closes the current
 * main view, takes the visual from a preload pool or from Resources under
 * "UI/<TypeName>/<TypeName>", places it on its layer, runs Intro and raises events. Closing runs
 * Outro, then Close destroys the visual. All state is static: viewsInTransition allows one
 * transition per view type, and blocking serializes Main-layer changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Cameraman;
using UnityEngine;

namespace UI
{
    public class UIManager : Manager<UIManager>
    {
        public delegate void UIEventHandler(IView screen);
        public delegate void UIEventViewInfoHandler(IView screen, IViewInfo viewInfo);

        /// <summary>
        /// Loader keyed by a view type; Awake registers one for each View type it finds, and
        /// GetLoader(Type) finds it by exact type.
        /// </summary>
        private class TypeViewLoader : ViewLoader
        {
            private Type type;
            public TypeViewLoader(Type type)
            {
                this.type = type;
            }

            public Type Type
            {
                get { return type; }
            }
        }

        /// <summary>
        /// Loader keyed by an existing view instance; ShowView(IView) creates it the first time
        /// that instance is shown, and GetLoader(IView) matches it by reference.
        /// </summary>
        private class FileViewLoader : ViewLoader
        {
            private IView view;
            public FileViewLoader(IView view)
            {
                this.view = view;
            }

            public IView View
            {
                get { return view; }
            }
        }
        /// <summary>
        /// visual holds the GameObject last loaded for the view: a Resources prefab, or the pooled
        /// instance when the view was preloaded. IsLoaded tests it, and Close clears it for
        /// non-permanent views.
        /// </summary>
        private class ViewLoader
        {
            public GameObject visual;
        }

        /// <summary>
        /// ViewLoader does not override equality, so the set holds each loader object once and
        /// GetLoader finds entries by a linear scan.
        /// </summary>
        private static HashSet<ViewLoader> definitions = new HashSet<ViewLoader>();
        /// <summary>
        /// Filled when a preload finishes; an entry is removed when a view of that runtime type is
        /// shown or closed, so only the first show after a preload uses the pool.
        /// </summary>
        private static Dictionary<Type, PreloadedViewInfo> preloadedViewsByType = new Dictionary<Type, PreloadedViewInfo>();
        /// <summary>
        /// Views that have been shown and not yet closed; the GetInstance and GetInstances lookups
        /// search only this set.
        /// </summary>
        private static HashSet<IView> views = new HashSet<IView>();
        /// <summary>
        /// Holds a view's type from the start of its intro or close until it finishes, so a second
        /// show or close request for the same type is dropped in the meantime.
        /// </summary>
        private static HashSet<Type> viewsInTransition = new HashSet<Type>();
        /// <summary>
        /// Main-layer requests that were replaced by newer ones; PreviousMainView pops them.
        /// </summary>
        private static Stack<ShowViewInfo> previousMainViewsStack = new Stack<ShowViewInfo>();
        /// <summary>
        /// The Main-layer request currently shown or loading; it is pushed onto the history stack
        /// when another main view is requested.
        /// </summary>
        private static ShowViewInfo currentMainShowViewInfo;
        /// <summary>
        /// ShowView moves this value into closingViewInfo before storing the new one, so the
        /// outgoing main view is closed with the info it was shown with.
        /// </summary>
        private static IViewInfo currenViewInfo;
        private static IViewInfo closingViewInfo;

        /// <summary>
        /// Holds enough to replay a ShowView call: either view or type is set, plus the layer and
        /// info.
        /// </summary>
        public class ShowViewInfo
        {
            public IView view;
            public Type type;
            public ViewLayers layer;
            public IViewInfo viewInfo;
        }

        public static bool Transitioning
        {
            get { return viewsInTransition.Count > 0; }
        }

        /// <summary>
        /// Views are instantiated under their layer's transform, so any child of the Modal layer
        /// means a modal view is present.
        /// </summary>
        public static bool ModalOnScreen
        {
            get
            {
                Transform layer;
                layers.TryGetValue( ViewLayers.Modal, out layer );
                return layer.childCount > 0;
            }
        }

        public static bool PromptOnScreen
        {
            get
            {
                Transform layer;
                layers.TryGetValue( ViewLayers.Prompt, out layer );
                return layer.childCount > 0;
            }
        }

        /// <summary>
        /// One RectTransform per ViewLayers value, created under the canvas in Awake; ShowViewAsync
        /// parents each view instance to its layer's entry.
        /// </summary>
        private static Dictionary<ViewLayers, Transform> layers = new Dictionary<ViewLayers, Transform>();
        /// <summary>
        /// The running Main-layer ShowViewAsync coroutine. While it is non-null, further Main-layer
        /// requests and PreviousMainView are ignored; it is cleared when the intro ends, when a
        /// load fails, or by ForceClose.
        /// </summary>
        private static Coroutine blocking = null;
        /// <summary>
        /// Set only after the new main view's Intro finishes, and cleared by Close.
        /// </summary>
        private static IView mainView = null;

        public static event UIEventHandler OnViewLoaded;
        public static event UIEventViewInfoHandler OnShowedView;
        public static event UIEventViewInfoHandler OnClosedView;

        private static Canvas canvas;
        public static Canvas Canvas
        {
            get { return canvas; }
        }
        private static RectTransform canvasTransform;
        private static CameraBehaviour cameraInstance;
        public static CameraBehaviour CameraBehaviour
        {
            get { return cameraInstance; }
        }
        [SerializeField, DefaultPrefab("Framework5/Prefabs/Canvas")]
        private Canvas template;
        [SerializeField]
        private CameraBehaviour cameraPrefab;

        /// <summary>
        /// The canvas is created first because the layer transforms are parented to it. The camera
        /// is optional; when present, the canvas renders through it. Only assemblies already loaded
        /// at this point are scanned, so ShowView(Type) does nothing for View types it did not
        /// register.
        /// </summary>
        void Awake()
        {
            UIManager.canvas = Instantiate(template.gameObject).GetComponent<Canvas>();
            UIManager.canvasTransform = canvas.GetComponent<RectTransform>();
            DontDestroyOnLoad(UIManager.canvas);

            // planeDistance only takes effect when the render mode is ScreenSpaceCamera, which is
            // set below when a camera prefab is given.
            UIManager.canvas.planeDistance = 7.5f;

            if (cameraPrefab != null)
            {
                UIManager.cameraInstance = Instantiate(cameraPrefab.gameObject, Vector3.zero, Quaternion.identity).GetComponent<CameraBehaviour>();
                DontDestroyOnLoad(cameraInstance);

                // make onscreen canvas camera space
                canvas.renderMode = RenderMode.ScreenSpaceCamera;
                canvas.worldCamera = cameraInstance.GetComponent<Camera>();
            }

            // Layers are created in enum order, and each GameObject is named after its enum value.
            foreach ( ViewLayers layer in Enum.GetValues( typeof( ViewLayers ) ) )
            {
                var newLayer = new GameObject( layer.ToString() );
                var rectTransform = newLayer.AddComponent<RectTransform>();
                SetParentAndAlign( newLayer, canvas.gameObject );
                layers.Add( layer, rectTransform );
            }

            foreach ( Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                foreach ( Type type in assembly.GetTypes() )
                {
                    // Keeps every non-abstract type assignable to View, including View itself if
                    // it is concrete.
                    if ( type.IsAbstract || false == typeof(View).IsAssignableFrom( type ) )
                    {
                        continue;
                    }
                    definitions.Add( new TypeViewLoader( type ) );
                }
            }
        }

        /// <summary>
        /// Returns null without starting anything when a view assignable to T is already shown;
        /// otherwise callers can yield the returned Coroutine to wait for the pool to fill.
        /// </summary>
        public static Coroutine PreloadView<T>()
        {
            foreach (var view in views)
            {
                if (typeof(T).IsAssignableFrom(view.GetType()))
                {
                    return null;
                }
            }
            return Universe.Instance.StartCoroutine(PreloadViewCoroutine<T>());
        }
        /// <summary>
        /// A type named ShopView loads "UI/ShopView/ShopView". The prefab's CanvasGroup alpha is
        /// zeroed while the pool is filled, so pooled copies start invisible. The prefab's alpha is
        /// restored afterwards, and initialAlpha is stored so ShowViewAsync can reapply it to the
        /// pooled instance.
        /// </summary>
        private static IEnumerator PreloadViewCoroutine<T>()
        {
            var type = typeof(T);
            var path = "UI/" + type.Name + "/" + type.Name;
            var visual = Resources.Load(path, typeof(GameObject)) as GameObject;
            var canvasGroup = visual.GetComponent<CanvasGroup>();
            var initialAlpha = canvasGroup.alpha;
            canvasGroup.alpha = 0;
            yield return ObjectPoolController.Preload(visual);
            canvasGroup.alpha = initialAlpha;
            preloadedViewsByType[type] = new PreloadedViewInfo(visual, initialAlpha);
        }

        /// <summary>
        /// Resolves the same Resources prefab as PreloadViewCoroutine in order to find its pool,
        /// then disposes that pool.
        /// </summary>
        public static void UnpreloadAllViewsOfType<T>()
        {
            var type = typeof(T);
            var path = "UI/" + type.Name + "/" + type.Name;
            var visual = Resources.Load(path, typeof(GameObject)) as GameObject;
            var pool = ObjectPoolController.GetPool(visual.GetComponent<PoolableObject>());
            pool.Dispose();
        }

        /// <summary>
        /// Converts a world position to canvas units measured from the bottom-left corner. Example:
        /// canvas 1920x1080, viewport (0.5, 0.25) and offset (10, -3.7) give (960, 270) + offset =
        /// (970, 266.3), and the int casts truncate that to (970, 266).
        /// </summary>
        public static Vector2 WorldToUI(Vector3 worldPos, Vector2 uiPosOffset)
        {
            Vector2 viewportPos = Camera.main.WorldToViewportPoint(worldPos);
            Vector2 uiPos = new Vector2(canvasTransform.sizeDelta.x * viewportPos.x, canvasTransform.sizeDelta.y * viewportPos.y);
            uiPos += uiPosOffset;
            uiPos.x = (int)uiPos.x;
            uiPos.y = (int)uiPos.y;
            return uiPos;
        }

        /// <summary>
        /// True only when a type loader exists and holds a visual; Close clears the visual for
        /// non-permanent views, so this turns false again after they close.
        /// </summary>
        public static bool IsLoaded(Type type)
        {
            var loader = GetLoader(type);
            return loader != null && loader.visual != null;
        }

        public static bool IsLoaded(IView view)
        {
            var loader = GetLoader(view);
            return loader != null && loader.visual != null;
        }

        /// <summary>
        /// Matches the exact type only, so subclasses of a registered type do not match.
        /// </summary>
        private static ViewLoader GetLoader(Type type)
        {
            foreach (var def in definitions)
            {
                if (!(def is TypeViewLoader))
                {
                    continue;
                }

                if (((TypeViewLoader)def).Type == type)
                {
                    return def;
                }
            }

            return null;
        }

        private static ViewLoader GetLoader(IView view)
        {
            foreach (var def in definitions)
            {
                if(!(def is FileViewLoader))
                {
                    continue;
                }

                if (((FileViewLoader)def).View == view)
                {
                    return def;
                }
            }

            return null;
        }

        public static void ShowView<T>(ViewLayers layer = ViewLayers.Main, IViewInfo viewInfo = null) where T : IView
        {
            ShowView(typeof(T), layer, viewInfo );
        }

        /// <summary>
        /// For the Main layer, a request is ignored if a view of the same type is already the main
        /// view. A type with no registered loader reaches the private ShowView with a null loader
        /// and is ignored there.
        /// </summary>
        public static void ShowView(Type type, ViewLayers layer = ViewLayers.Main, IViewInfo viewInfo = null)
        {
            if (type == null)
            {
                return;
            }

            if (layer == ViewLayers.Main)
            {
                if (mainView != null && mainView.GetType() == type) // can't reopen the same main screen
                {
                    return;
                }
            }

            var loader = GetLoader(type);
            ShowView(null, type, loader, layer, viewInfo);
        }

        /// <summary>
        /// Registers a FileViewLoader on the first show of an instance, and it stays in definitions
        /// afterwards.
        /// </summary>
        public static void ShowView(IView view, ViewLayers layer = ViewLayers.Main, IViewInfo viewInfo = null)
        {
            if (view == null)
            {
                return;
            }

            if (layer == ViewLayers.Main && mainView == view)
            {
                return;
            }

            var loader = GetLoader(view);
            if (loader == null)
            {
                loader = new FileViewLoader(view);
                definitions.Add(loader);
            }
            ShowView(view, null, loader, layer, viewInfo);
        }

        /// <summary>
        /// Works as back navigation: currentMainShowViewInfo is cleared before replaying, so the
        /// private ShowView does not push the view being left back onto the stack. The popped entry
        /// is replayed with its original view or type and its original info.
        /// </summary>
        public static void PreviousMainView()
        {
            if (previousMainViewsStack.Count == 0 || blocking != null)
            {
                return;
            }
            currentMainShowViewInfo = null;
            var showViewInfo = previousMainViewsStack.Pop();
            ViewLoader loader = null;
            if (showViewInfo.type != null)
            {
                loader = GetLoader(showViewInfo.type);
            }
            else if (showViewInfo.view != null)
            {
                loader = GetLoader(showViewInfo.view);
            }
            ShowView(showViewInfo.view, showViewInfo.type, loader, showViewInfo.layer, showViewInfo.viewInfo);
        }

        /// <summary>
        /// Common path for every show. Other layers start their coroutine directly, with no history
        /// and no blocking, so they can run alongside a main change.
        /// </summary>
        private static void ShowView(IView view, Type type, ViewLoader loader, ViewLayers layer, IViewInfo viewInfo)
        {
            if (loader == null)
            {
                return;
            }

            // && binds tighter than ||, so either the instance's type or the given type being in
            // transition cancels the request.
            if (view != null && viewsInTransition.Contains(view.GetType()) || type != null && viewsInTransition.Contains(type))
            {
                return;
            }
            closingViewInfo = currenViewInfo;
            currenViewInfo = viewInfo;
            if (layer == ViewLayers.Main)
            {
                if (blocking != null)
                {
                    return;
                }

                if (currentMainShowViewInfo != null)
                {
                    previousMainViewsStack.Push(currentMainShowViewInfo);
                }
                currentMainShowViewInfo = new ShowViewInfo
                {
                    view = view,
                    type = type,
                    layer = layer,
                    viewInfo = viewInfo,
                };
                blocking = Instance.StartCoroutine(ShowViewAsync(view, type, loader, layer, viewInfo));
            }
            else
            {
                Instance.StartCoroutine(ShowViewAsync(view, type, loader, layer, viewInfo));
            }
        }

        private static IEnumerator ShowViewAsync(IView view, Type type, ViewLoader loader, ViewLayers layer, IViewInfo viewInfo)
        {
            // When a view is shown by instance, its runtime type is used for the transition mark,
            // the preload lookup and the Resources path.
            if (view != null && type == null)
            {
                type = view.GetType();
            }

            // Marked before the first yield, so requests for this type made while loading are
            // rejected.
            viewsInTransition.Add(type);

            PreloadedViewInfo preloadedView;
            GameObject viewInstance;
            // In the preloaded path, the current main view is closed before the pooled instance is
            // taken. The preload entry is then removed, so later shows of this type load from
            // Resources.
            if (preloadedViewsByType.TryGetValue(type, out preloadedView))
            {
                if (layer == ViewLayers.Main && mainView != null)
                {
                    yield return Instance.StartCoroutine(CloseViewAsync(mainView, closingViewInfo));
                }
                RemovePreloadedView(preloadedView.viewPrefab.GetComponent<IView>());

                viewInstance = ObjectPoolController.Instantiate(preloadedView.viewPrefab);
                loader.visual = viewInstance;
                viewInstance.GetComponent<CanvasGroup>().alpha = preloadedView.initialAlpha;
            }
            else
            {
                // The load starts before the current main view's outro, so loading overlaps with
                // closing. A visual already cached on the loader skips the load.
                ResourceRequest request = null;
                if (loader.visual == null)
                {
                    var path = "UI/" + type.Name + "/" + type.Name;
                    request = Resources.LoadAsync(path, typeof(GameObject));
                }

                if (layer == ViewLayers.Main && mainView != null)
                {
                    yield return Instance.StartCoroutine(CloseViewAsync(mainView, closingViewInfo));
                }

                if (request != null)
                {
                    if (!request.isDone)
                    {
                        yield return request;
                    }

                    loader.visual = request.asset as GameObject;
                }

                // A failed load releases the transition mark and blocking; any previous main view
                // has already been closed by this point.
                if (loader.visual == null)
                {
                    viewsInTransition.Remove(type);
                    if (layer == ViewLayers.Main)
                    {
                        blocking = null;
                    }
                    yield break;
                }

                // Instantiate with a parent keeps world position; SetParentAndAlign below then
                // stretches the instance to fill the layer, which also applies to pooled
                // instances.
                viewInstance = Instantiate(loader.visual, layers[layer]);
            }
            SetParentAndAlign(viewInstance, layers[layer].gameObject);
            var canvas = viewInstance.GetComponent<Canvas>();
            // The root must carry a Canvas. Without one, the show is abandoned and the loader's
            // visual is cleared, so the next attempt reloads it.
            if (canvas == null)
            {
                loader.visual = null;
                viewsInTransition.Remove(type);
                if (layer == ViewLayers.Main)
                {
                    blocking = null;
                }
                yield break;
            }
            // Every nested canvas overrides sorting and uses the sorting layer named after the
            // ViewLayers value, so draw order between layers follows the sorting layers with those
            // names.
            var canvases = viewInstance.GetComponentsInChildren<Canvas>();
            foreach (var c in canvases)
            {
                c.overrideSorting = true;
                c.sortingLayerName = layer.ToString();
            }
            var renderers = viewInstance.GetComponentsInChildren<Renderer>();
            foreach (var r in renderers)
            {
                r.sortingLayerName = layer.ToString();
            }
            
            // The view object is the instance passed in, else an IView component on the root, else
            // a new one from CreateView.
            if (view == null)
            {
                view = viewInstance.GetComponent(typeof(IView)) as IView;
            }
            if (view == null)
            {
                view = CreateView(type);
            }
            // Init runs before Visual is set, and OnViewLoaded fires before Intro starts.
            view.Init(viewInfo);
            view.Visual = viewInstance;

            views.Add(view);
            if (OnViewLoaded != null)
            {
                OnViewLoaded(view);
            }
            yield return Instance.StartCoroutine(view.Intro());
            // mainView and blocking change only after Intro completes, so no other main change can
            // start during the intro.
            if (layer == ViewLayers.Main)
            {
                mainView = view;
                blocking = null;
            }
            viewsInTransition.Remove(view.GetType());
            if (OnShowedView != null)
            {
                OnShowedView(view, viewInfo);
            }
        }

        /// <summary>
        /// Ignores views that are not currently shown or whose type is already in transition. The
        /// type is marked before the coroutine starts, and the close uses the most recent show's
        /// info.
        /// </summary>
        public static void CloseView(IView view)
        {
            if (!views.Contains(view))
            {
                return;
            }

            if (viewsInTransition.Contains(view.GetType()))
            {
                return;
            }

            viewsInTransition.Add(view.GetType());
            Instance.StartCoroutine(CloseViewAsync(view, currenViewInfo));
        }

        /// <summary>
        /// Acts only when no main view is set: it stops a pending main show and closes the view at
        /// once, without its Outro.
        /// </summary>
        public static void ForceClose(IView view)
        {
            if (mainView == null)
            {
                if (blocking != null)
                {
                    Instance.StopCoroutine(blocking);
                    blocking = null;
                }
                Close(view, currenViewInfo);
            }
        }

        /// <summary>
        /// Also used by ShowViewAsync to close the outgoing main view, with closingViewInfo as its
        /// info.
        /// </summary>
        private static IEnumerator CloseViewAsync(IView view, IViewInfo viewInfo)
        {
            RemovePreloadedView(view);
            yield return Instance.StartCoroutine(view.Outro());
            Close(view, viewInfo);
        }

        /// <summary>
        /// Final teardown shared by the normal close and ForceClose; the transition mark is cleared
        /// only after the visual is destroyed.
        /// </summary>
        private static void Close(IView view, IViewInfo viewInfo)
        {
            RemovePreloadedView(view);
            if (TextInputManager.Instance.keyboardIsActive)
            {
                TextInputManager.Instance.Hide();
            }
            if (mainView == view)
            {
                mainView = null;
            }
            // Permanent views keep the loader's visual, so their next show skips
            // Resources.LoadAsync. The instance loader is checked before the type loader.
            if (!view.Permanent)
            {
                var loader = GetLoader(view) ?? GetLoader(view.GetType());
                if (loader != null)
                {
                    loader.visual = null;
                }
            }
            views.Remove(view);
            UnityEngine.Object.DestroyImmediate((UnityEngine.Object)view.Visual);
            view.Visual = null;
            // Collecting first lets UnloadUnusedAssets free assets that were referenced only by
            // now-dead managed objects, such as the prefab just dropped from the loader.
            GC.Collect();
            Resources.UnloadUnusedAssets();
            viewsInTransition.Remove(view.GetType());
            if (OnClosedView != null)
            {
                OnClosedView(view, viewInfo);
            }
        }

        /// <summary>
        /// Keyed by runtime type, so closing any instance of a type drops that type's preload
        /// entry.
        /// </summary>
        private static void RemovePreloadedView(IView view)
        {
            var type = view.GetType();
            if (preloadedViewsByType.ContainsKey(type))
            {
                preloadedViewsByType.Remove(type);
            }
        }

        /// <summary>
        /// Matches subclasses of T as well, and each view goes through CloseView's guards.
        /// </summary>
        public static void CloseAllViewOfType<T>() where T : IView
        {
            foreach (var view in views)
            {
                if (!typeof(T).IsAssignableFrom(view.GetType()))
                {
                    continue;
                }
                CloseView(view);
            }
        }

        /// <summary>
        /// Returns the first shown view assignable to T, in HashSet order. If there is none, it
        /// falls back to an inactive pooled object of a preloaded view of exactly type T.
        /// </summary>
        public static T GetInstance<T>() where T : IView
        {
            foreach (var view in views)
            {
                if (typeof(T).IsAssignableFrom(view.GetType()))
                {
                    return (T)view;
                }
            }

            var type = typeof(T);
            if (preloadedViewsByType.ContainsKey(type))
            {
                var pool = ObjectPoolController.GetPool(preloadedViewsByType[type].viewPrefab.GetComponent<PoolableObject>());
                return pool.GetInactiveObjects()[0].GetComponent<T>();
            }

            return default(T);
        }

        /// <summary>
        /// Looks only at the preload pool and ignores shown views.
        /// </summary>
        public static T GetPreloadedInstance<T>() where T : IView
        {
            var type = typeof(T);
            if (preloadedViewsByType.ContainsKey(type))
            {
                var pool = ObjectPoolController.GetPool(preloadedViewsByType[type].viewPrefab.GetComponent<PoolableObject>());
                return pool.GetInactiveObjects()[0].GetComponent<T>();
            }

            return default(T);
        }

        /// <summary>
        /// Unlike GetInstance&lt;T&gt;, this has no preload-pool fallback.
        /// </summary>
        public static IView GetInstance(Type type)
        {
            foreach (var view in views)
            {
                if (type.IsAssignableFrom(view.GetType()))
                {
                    return view;
                }
            }

            return null;
        }

        /// <summary>
        /// Collects every shown view assignable to T, subclasses included.
        /// </summary>
        public static T[] GetInstances<T>() where T : IView
        {
            List<T> returnValues = new List<T>();
            foreach (var view in views)
            {
                if (typeof(T).IsAssignableFrom(view.GetType()))
                {
                    returnValues.Add((T)view);
                }
            }
            return returnValues.ToArray();
        }

        public static IView[] GetInstances(Type type)
        {
            List<IView> returnValues = new List<IView>();
            foreach (var view in views)
            {
                if (type.IsAssignableFrom(view.GetType()))
                {
                    returnValues.Add(view);
                }
            }
            return returnValues.ToArray();
        }

        /// <summary>
        /// MonoBehaviour views are added as components on the manager's own GameObject,
        /// ScriptableObject views are created through Unity, and any other type needs a public
        /// parameterless constructor. The as cast yields null if the type does not implement IView.
        /// </summary>
        private static IView CreateView(Type type)
        {
            IView view = null;
            if (typeof(MonoBehaviour).IsAssignableFrom(type))
            {
                view = Instance.gameObject.AddComponent(type) as IView;
            }
            else if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                view = ScriptableObject.CreateInstance(type) as IView;
            }
            else
            {
                view = Activator.CreateInstance(type) as IView;
            }
            return view;
        }

        /// <summary>
        /// Same three-way choice as CreateView(Type), using T.
        /// </summary>
        private static IView CreateView<T>() where T : IView
        {
            IView view = null;
            if (typeof(MonoBehaviour).IsAssignableFrom(typeof(T)))
            {
                view = Instance.gameObject.AddComponent(typeof(T)) as IView;
            }
            else if (typeof(ScriptableObject).IsAssignableFrom(typeof(T)))
            {
                view = ScriptableObject.CreateInstance(typeof(T)) as IView;
            }
            else
            {
                view = Activator.CreateInstance<T>();
            }
            return view;
        }

        /// <summary>
        /// Parents without keeping world position. A RectTransform child is stretched to fill the
        /// parent: anchors 0 to 1, zero sizeDelta, z set to 0. Other children move to the parent's
        /// origin. Only the child's own layer is copied from the parent, not its descendants'
        /// layers.
        /// </summary>
        private static void SetParentAndAlign(GameObject child, GameObject parent)
        {
            if (parent != null)
            {
                child.transform.SetParent(parent.transform, false);
                var childRectTransform = child.transform as RectTransform;
                if (childRectTransform != null)
                {
                    childRectTransform.anchoredPosition = Vector2.zero;
                    childRectTransform.anchorMin = Vector2.zero;
                    childRectTransform.anchorMax = Vector2.one;
                    childRectTransform.sizeDelta = Vector2.zero;
                    var localPosition = childRectTransform.localPosition;
                    localPosition.z = 0;
                    childRectTransform.localPosition = localPosition;
                }
                else
                {
                    child.transform.localPosition = Vector3.zero;
                }
                child.transform.localRotation = Quaternion.identity;
                child.transform.localScale = Vector3.one;
                child.layer = parent.layer;
            }
        }
    }
}
