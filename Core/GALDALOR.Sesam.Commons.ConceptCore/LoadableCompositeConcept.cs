/*
 * Loads a concept's data either on the calling thread (Load) or through the background worker
 * service (LoadAsync), and reports progress through LoadingState, LoadingProgress and
 * LoadingMessage. Both paths first cancel and wait out any earlier load, then call PrepareLoading
 * and honour a cancel requested in advance, and only then run LoadCore with a fresh token. The
 * base completed, canceled and faulted handlers end in SetLoadingState, which signals
 * loadingCompleteEvent so callers blocked in WaitForLoadingToComplete or CancelLoad can continue.
 */
using System;
using System.ComponentModel;
using System.Threading;
using GALDALOR.Commons.ModelCore;
using GALDALOR.Sesam.Commons.ApplicationCore;

namespace GALDALOR.Sesam.Commons.ConceptCore {
	/// <summary>
	/// A composite concept where load of data can be triggered.
	/// </summary>
    public abstract class LoadableCompositeConcept : CompositeConcept, ILoadableConcept {
        private enum LocalizationKeys {
			LoadingCanceled,
			LoadingFaulted
		}

        private bool isReloading;
        private string loadingMessage;
        private double loadingProgress;
        private LoadingState loadingState;
        private CancellationTokenSource tokenSource;
        /// <summary>
        /// Set by CancelLoad while no load is in a final state; the next Load or LoadAsync consumes
        /// it in CheckEarlyCancellation and ends as LoadCanceled without calling LoadCore.
        /// </summary>
        private bool cancelRequested;

        protected LoadableCompositeConcept() { }

		protected LoadableCompositeConcept(CompositeConcept parent, string name) : base(parent, name) { }

        [Browsable(false)]
		public string LoadingMessage {
			get { return loadingMessage; }
			set {
				if (Equals(loadingMessage, value)) {
					return;
				}
				loadingMessage = value;
				RaisePropertyChanged(nameof(LoadingMessage));
			}
		}

		[Browsable(false)]
		[System.Xml.Serialization.XmlIgnore]
		public double LoadingProgress {
			get { return loadingProgress; }
			set {
				if (Equals(loadingProgress, value)) {
					return;
				}
				loadingProgress = value;
				RaisePropertyChanged(nameof(LoadingProgress));
			}
		}
		
		[Browsable(false)]
		[System.Xml.Serialization.XmlIgnore]
		public LoadingState LoadingState {
			get { return loadingState; }
			set {
				if (Equals(loadingState, value)) {
					return;
				}
				loadingState = value;
				RaisePropertyChanged(nameof(LoadingState));
			}
		}

		protected bool IsReloading => isReloading;

		/// <summary>
		/// Starts signaled, so waiting returns at once when no load has begun; it is reset when a
		/// load starts and set again only by SetLoadingState.
		/// </summary>
		private readonly ManualResetEvent loadingCompleteEvent = new ManualResetEvent(true);

		public void CancelLoad()
		{
			// Loaded, LoadCanceled and LoadFailed are final states; in any other state the request
			// is remembered, so a load that has not started yet stops right after PrepareLoading.
			if (LoadingState != LoadingState.Loaded && LoadingState != LoadingState.LoadCanceled && LoadingState != LoadingState.LoadFailed) {
				cancelRequested = true;
			}

			// Blocks until the running load reaches SetLoadingState; a token that is already
			// canceled, or already released and set to null, is skipped.
			if (tokenSource is { IsCancellationRequested: false }) {
				tokenSource.Cancel();
				WaitForLoadingToComplete();
			}
		}

		public bool IsLoaded() {
			return LoadingState == LoadingState.Loaded;
		}

		public bool IsLoading() {
			return LoadingState == LoadingState.Loading;
		}

		/// <summary>
		/// Indicated if reload is possible or not. 
		/// </summary>
		/// <remarks>
		/// It is the responsibility of the concrete concepts to return true or false, depending on the current state of the concept.
		/// </remarks>
		public abstract bool CanReload();

		/// <summary>
		/// To be overiden by subclasses, to perform preparation before loading of concept.
		/// </summary>
		protected abstract void PrepareLoading();

		/// <summary>
		/// To be overiden by subclasses, to perform loading of concept.
		/// </summary>
		/// <returns>
		/// Return a model object that should be used as input to the LoadingCompleted method.
		/// </returns>
		protected abstract object LoadCore(CancellationToken token);

		public void Load() {
			if (!AreServicesInitialized()) {
				return;
			}
			CancelPreviousLoad();

			PrepareLoading();
			if (CheckEarlyCancellation()) {
				return;
			}

			try {
				DisposeAndCreateNewToken();
				LoadingProgress = 0;
				LoadingMessage = null;
				LoadingState = LoadingState.Loading;
				loadingCompleteEvent.Reset();

				// Runs on the calling thread; any exception, including an
				// OperationCanceledException raised through the token, goes to LoadingFaulted.
				object result = LoadCore(tokenSource.Token);
				LoadingCompleted(result);
			} catch (Exception ex) {
				LoadingFaulted(ex);
			}
		}

		public void LoadAsync() {
			if (!AreServicesInitialized()) {
				return;
			}
			CancelPreviousLoad();

			PrepareLoading();
			if (CheckEarlyCancellation()) {
				return;
			}

			// Without the service nothing is enqueued and LoadingState stays as it was, even
			// though PrepareLoading has already run.
			var service = BackgroundWorkerService;
			if (service == null) {
				return;
			}
			tokenSource?.Dispose();
			LoadingProgress = 0;
			LoadingMessage = null;
			LoadingState = LoadingState.Loading;
			loadingCompleteEvent.Reset();
			// Enqueue returns the token source of the queued load, and its callbacks lead to the
			// completed, canceled and faulted handlers.
			tokenSource = service.Enqueue(LoadCore, LoadingCompleted, LoadingCanceled, LoadingFaulted);

			// A cancel request that is still set once Enqueue returns cancels the queued load
			// through its new token.
			if (cancelRequested && tokenSource != null){
				tokenSource.Cancel();
			}
		}

		public void WaitForLoadingToComplete() {
			loadingCompleteEvent.WaitOne();
		}

		public virtual void Reload() {
			isReloading = true;
			try {
				Load();
			} finally {
				isReloading = false;
			}
		}

		/// <summary>
		/// isReloading stays true only until LoadAsync returns after enqueuing, so PrepareLoading
		/// sees it, but queued work may run after it has been cleared.
		/// </summary>
		public virtual void ReloadAsync() {
			isReloading = true;
			try {
				LoadAsync();
			} finally {
				isReloading = false;
			}
		}

		public override void OnClosing() {
			base.OnClosing();
			if (LoadingState == LoadingState.Loading) {
				CancelLoad();
			}
		}

		protected override void OnDetachedOverride(IWorkspaceObject oldParent) {
			if (LoadingState == LoadingState.Loading) {
				CancelLoad();
			}
			base.OnDetachedOverride(oldParent);
		}

		protected virtual void LoadingCanceled() {
			this.TraceLocalizedLine<LoadableCompositeConcept>(LocalizationKeys.LoadingCanceled, Name);
			SetLoadingState(LoadingState.LoadCanceled);
		}

		/// <summary>
		/// Overrides must call this base method; otherwise the event stays reset and
		/// WaitForLoadingToComplete never returns.
		/// </summary>
		protected virtual void LoadingCompleted(object result) {
			SetLoadingState(LoadingState.Loaded);
		}
		
		protected virtual void LoadingFaulted(Exception e) {
			this.TraceLocalizedLine<LoadableCompositeConcept>(LocalizationKeys.LoadingFaulted, Name, e.Message);
			SetLoadingState(LoadingState.LoadFailed);
		}

		/// <summary>
		/// Clears cancelRequested, then releases the token and sets it to null, so a later
		/// CancelPreviousLoad finds nothing to cancel.
		/// </summary>
		private void SetLoadingState(LoadingState finalLoadingState) {
			LoadingState = finalLoadingState;
			LoadingProgress = 0;
			LoadingMessage = null;
			loadingCompleteEvent.Set();
			cancelRequested = false;
			tokenSource?.Dispose();
			tokenSource = null;
		}

		/// <summary>
		/// Unlike CancelLoad, it leaves cancelRequested unchanged, so replacing a running load does
		/// not cancel the new one.
		/// </summary>
		private void CancelPreviousLoad() {
			if (tokenSource is { IsCancellationRequested: false }) {
				tokenSource.Cancel();
				WaitForLoadingToComplete();
			}
		}

		private bool CheckEarlyCancellation() {
			if (cancelRequested) {
				cancelRequested = false;
				LoadingState = LoadingState.LoadCanceled;
				return true;
			}
			return false;
		}

		private void DisposeAndCreateNewToken() {
			tokenSource?.Dispose();
			tokenSource = new CancellationTokenSource();
		}
	}
}
