/*
 * Keeps one private static field for each of a long list of delegate types, from plain .NET
 * generics through Unity engine, audio and UI callbacks to Spine animation delegates and further
 * namespaced callback types, and offers Init, which hands straight to Register. The fields share
 * one lifetime with the class: they begin as null and any value stored in one is seen by every
 * caller in the process.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Spine.Unity;
using Spine;

public partial class DelegateFactory {
	/// <summary>
	/// Each field is typed by its delegate alone and named after it, one per type; since fields of
	/// a class are null until assigned, reading one before something stores a delegate there yields
	/// null.
	/// </summary>
	private static Action actionCallback;
	private static UnityAction unityActionCallback;
	/// <summary>
	/// The generic fields come in element-typed groups: Predicate returns a bool for one value,
	/// Action takes one value and returns nothing, and Comparison returns a negative, zero or
	/// positive int to order two values, as List.Sort expects.
	/// </summary>
	private static Predicate<int> intPredicate;
	private static Action<int> intAction;
	private static Comparison<int> intComparison;
	private static Func<int,int> intFunc;
	/// <summary>
	/// Delegate types written with a full namespace prefix are resolved by that path, while the
	/// others resolve through the using directives at the top of the file.
	/// </summary>
	private static Soldevio.Core.OnLuaSocketMessage luaSocketMessageCallback;
	private static Soldevio.Core.TextureLoadedCall textureLoadedCallback;
	private static Soldevio.Core.HttpCallback httpCallback;
	private static UpdateBonesDelegate updateBonesCallback;
	private static UniWebView.LoadCompleteDelegate webViewLoadComplete;
	private static UniWebView.ReceivedMessageDelegate webViewReceivedMessage;
	private static UniWebView.WebViewShouldCloseDelegate webViewShouldClose;
	private static Camera.CameraCallback cameraCallback;
	private static UIPopupList.LegacyEvent popupListLegacyEvent;
	/// <summary>
	/// The Application callbacks match Unity's engine events, such as LogCallback, which takes the
	/// message, the stack trace and the LogType.
	/// </summary>
	private static Application.LowMemoryCallback lowMemoryCallback;
	private static Application.AdvertisingIdentifierCallback advertisingIdentifierCallback;
	private static Application.LogCallback logCallback;
	/// <summary>
	/// PCMReaderCallback receives a float array to fill with samples, and PCMSetPositionCallback
	/// receives the new sample position.
	/// </summary>
	private static AudioClip.PCMReaderCallback pcmReaderCallback;
	private static AudioClip.PCMSetPositionCallback pcmSetPositionCallback;
	private static Action<AsyncOperation> asyncOperationAction;
	private static Predicate<string> stringPredicate;
	private static Action<string> stringAction;
	private static Comparison<string> stringComparison;
	private static Predicate<float> floatPredicate;
	private static Action<float> floatAction;
	private static Comparison<float> floatComparison;
	private static UICamera.GetKeyStateFunc getKeyStateFunc;
	private static UICamera.GetAxisFunc getAxisFunc;
	private static UICamera.GetAnyKeyFunc getAnyKeyFunc;
	private static UICamera.GetMouseDelegate getMouseDelegate;
	private static UICamera.GetTouchDelegate getTouchDelegate;
	private static UICamera.RemoveTouchDelegate removeTouchDelegate;
	private static UICamera.OnScreenResize onScreenResize;
	private static UICamera.OnCustomInput onCustomInput;
	private static UICamera.OnSchemeChange onSchemeChange;
	private static UICamera.VoidDelegate cameraVoidDelegate;
	private static UICamera.BoolDelegate cameraBoolDelegate;
	private static UICamera.FloatDelegate cameraFloatDelegate;
	private static UICamera.VectorDelegate cameraVectorDelegate;
	private static UICamera.ObjectDelegate cameraObjectDelegate;
	private static UICamera.KeyCodeDelegate cameraKeyCodeDelegate;
	private static UICamera.MoveDelegate cameraMoveDelegate;
	private static UICamera.GetTouchCountCallback getTouchCountCallback;
	private static UICamera.GetTouchCallback getTouchCallback;
	private static UIWidget.OnDimensionsChanged onDimensionsChanged;
	private static UIWidget.OnPostFillCallback onPostFillCallback;
	private static UIDrawCall.OnRenderCallback onRenderCallback;
	private static UIWidget.HitCheck hitCheck;
	private static EventDelegate.Callback eventDelegateCallback;
	private static ScrollPageEvent.VoidDelegate scrollPageVoidDelegate;
	private static ScrollPageEvent.BoolDelegate scrollPageBoolDelegate;
	private static UIProgressBar.OnDragFinished onDragFinished;
	private static UIPanel.OnGeometryUpdated onGeometryUpdated;
	private static UIPanel.OnClippingMoved onClippingMoved;
	private static UIPanel.OnCreateMaterial onCreateMaterial;
	private static UIDrawCall.OnCreateDrawCall onCreateDrawCall;
	private static UILabel.ModifierFunc labelModifierFunc;
	private static UIGrid.OnReposition gridOnReposition;
	private static Comparison<Transform> transformComparison;
	private static UITable.OnReposition tableOnReposition;
	private static UIInput.OnValidate inputOnValidate;
	private static UIScrollView.OnDragNotification onDragNotification;
	private static UIEventListener.VoidDelegate listenerVoidDelegate;
	private static UIEventListener.BoolDelegate listenerBoolDelegate;
	private static UIEventListener.FloatDelegate listenerFloatDelegate;
	private static UIEventListener.VectorDelegate listenerVectorDelegate;
	private static UIEventListener.ObjectDelegate listenerObjectDelegate;
	private static UIEventListener.KeyCodeDelegate listenerKeyCodeDelegate;
	private static SpringPanel.OnFinished springPanelOnFinished;
	private static UICenterOnChild.OnCenterCallback onCenterCallback;
	private static UIWrapContent.OnInitializeItem onInitializeItem;
	private static UIToggle.Validate toggleValidate;
	private static Localization.LoadFunction localizationLoadFunction;
	private static Localization.OnLocalizeNotification onLocalizeNotification;
	private static Soldevio.Resource.ResourceCallback resourceCallback;
	private static Soldevio.Resource.AssetBundleLoader.OnLoaderLoaded onLoaderLoaded;
	private static Soldevio.Core.UIModelManager.LoadUIFinish loadUIFinish;
	private static Soldevio.Core.GameModelPool.GetSeedFinish getSeedFinish;
	private static Soldevio.Core.GameModelPool.GetModeFinish getModeFinish;
	private static SceneScrollScript.OnMoved sceneScrollOnMoved;
	private static Soldevio.Core.ActiveEventListener.VoidDelegate activeVoidDelegate;
	private static Soldevio.Core.ActiveEventListener.BoolDelegate activeBoolDelegate;
	/// <summary>
	/// AsyncCallback is the .NET callback that receives an IAsyncResult when an asynchronous
	/// operation finishes.
	/// </summary>
	private static AsyncCallback asyncCallback;
	/// <summary>
	/// A delegate held in a static field keeps its target object reachable, so an instance method
	/// stored here keeps that instance alive until the field is set back to null.
	/// </summary>
	private static SkeletonRenderer.SkeletonRendererDelegate skeletonRendererDelegate;
	private static MeshGeneratorDelegate meshGeneratorDelegate;
	private static SkeletonRenderer.InstructionDelegate instructionDelegate;
	private static Spine.AnimationState.TrackEntryDelegate trackEntryDelegate;
	private static Spine.AnimationState.TrackEntryEventDelegate trackEntryEventDelegate;
	private static BuglyAgent.LogCallbackDelegate buglyLogCallback;
	/// <summary>
	/// This Func takes no arguments and returns a whole string-to-string map, unlike the
	/// single-value Func&lt;int,int&gt; above.
	/// </summary>
	private static Func<Dictionary<string,string>> dictionaryFunc;
	private static UniWebView.LoadBeginDelegate webViewLoadBegin;
	private static UniWebView.EvalJavaScriptFinishedDelegate evalJavaScriptFinished;
	private static UniWebView.ReceivedKeyCodeDelegate webViewReceivedKeyCode;
	private static UniWebView.InsetsForScreenOreitationDelegate insetsForScreenOrientation;

	/// <summary>
	/// Callers start from here, and each call to Init runs Register again.
	/// </summary>
	public static void Init() {
		Register();
	}
}
