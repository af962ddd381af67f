namespace Velrovo.UniConnect.Crown.Requests;

using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Xml;
using Velrovo.Platform.Toolbox;
using Velrovo.Platform.Logging;
using Velrovo.UniConnect.Crown.ApiObjects;
using Velrovo.UniConnect.Crown.Channels;
using Velrovo.UniConnect.Logging;

public abstract partial class ApiRequest<T> : ApiRequest where T : ApiObject
{
	/// <summary>
	/// Pause before another login attempt after a failed re-login that was not a 401.
	/// </summary>
	private const int REAUTH_RETRY_WAIT_TIMEOUT_MILLIS = 3000;

	private AsyncRequestState requestState;
	private readonly ICrownRequest crownRequest;
	private bool timedOut;
	/// <summary>
	/// Set by ResponseCallback and waited on by Execute, which resets it after each run so the next
	/// Execute blocks again.
	/// </summary>
	private ManualResetEvent allDone = new ManualResetEvent(false);
	/// <summary>
	/// Holds StartReAuthentication until the new login succeeds, fails with 401, or finds the
	/// channels no longer all paused.
	/// </summary>
	private AutoResetEvent reAuthWaiter = new AutoResetEvent(false);
	/// <summary>
	/// Set when a re-login started by this request's challenge succeeded; Execute then sends the
	/// request again with the new token.
	/// </summary>
	private bool reAuthSucceeded;

	/// <summary>
	/// Gets the parsed result from rootNode.
	/// </summary>
	/// <param name="rootNode">The root node.</param>
	/// <returns>The parsed result.</returns>
	public abstract T ParseResult(XmlNode rootNode);
	public virtual T ParseResult(string json) => throw new NotImplementedException("Json parsing not yet implemented.");

	internal FinishedCallback<T> FinishedCallback { get; private set; }

	protected RequestResult<T> Result { get; private set; } = new RequestResult<T>();

	public override RequestState State => Result.State;

	private string HttpLogString => Result.HttpResponseCode == 0 ? "none" : Result.HttpResponseCode.ToString();

	/// <summary>
	/// Uses a default timeout of 30000 ms.
	/// </summary>
	protected ApiRequest(FinishedCallback<T> finishedCallback, ICrownRequest requestFactory = null) : this(
		30000, finishedCallback, requestFactory)
	{
	}

	protected ApiRequest(int timeoutMillis, FinishedCallback<T> finishedCallback, ICrownRequest requestFactory = null)
		: this("", timeoutMillis, finishedCallback, requestFactory)
	{
	}

	protected ApiRequest(string name, int timeoutMillis, FinishedCallback<T> finishedCallback,
		ICrownRequest requestFactory = null)
	{
		// Assert
		Validate.IsGreaterThanZero("timeoutMillis", timeoutMillis, ".ctor");

		TimeoutMillis = timeoutMillis;
		Name = CoreHelper.GetUniqueObjectName(GetType(), name);
		FinishedCallback = finishedCallback;

		// A request factory can be passed in to replace the real HTTP request, for example in
		// tests.
		crownRequest = requestFactory ?? new CrownRequest();

		if (DebugMode)
		{
			// ReSharper disable once ExceptionNotDocumentedOptional
			Log.Debug($"{ GetType().Name} created: request=\"{Name}\";");
		}
	}

	/// <summary>
	/// Called when the request is finished. 
	/// </summary>
	public event FinishedEventHandler<T> Finished;

	protected virtual void OnFinished(FinishedEventArgs<T> e)
	{
		if (e.Result.Success)
		{
			Channel.ApiCore.Monitor?.RegisterEvent(MonitorLevel.Information, this, "Request finished successfully.");
		}
		else
		{
			Channel.ApiCore.Monitor?.RegisterEvent(MonitorLevel.Warning, this, "Request failed.");
		}

		// The traffic log gets the response text for failed requests too.
		Channel.AddTrafficLogEntry(e.Result.ResponseText);

		// ReSharper disable once ExceptionNotDocumentedOptional
		FinishedCallback?.Invoke(this, e.Result);

		// Now request this channel to check queue.
		base.OnFinished(new RequestFinishedEventArgs(e.Request, e.Result));

		// ReSharper disable once ExceptionNotDocumentedOptional
		Finished?.Invoke(this, e);
	}

	protected void OnFinished()
	{
		OnFinished(new FinishedEventArgs<T>(this, Result));
	}

	protected virtual void ProcessResponse(List<byte> responseData)
	{
		var s = Encoding.UTF8.GetString(responseData.ToArray());

		if (DebugMode)
		{
			// ReSharper disable once ExceptionNotDocumentedOptional
			Log.Debug($"Response dump: channel=\"{Channel.Name}\"; request=\"{Name}\"; length={s.Length};");
		}

		var parsingMode = Channel.ApiCore.ParsingMode;

		if (parsingMode == ParsingMode.Xml)
		{
			// Create xmlDocument.

			var doc = new XmlDocument();

			// ReSharper disable once ExceptionNotDocumentedOptional
			doc.LoadXml(s);

			var root = doc.DocumentElement;

			// This must come before ThrowIfError: a reply carrying a challenge blocks here until
			// re-login is over, and only then are errors and the result read.
			BlockForReauthenticationIfRequired(doc);
			if (reAuthSucceeded)
			{
				return;
			}

			ThrowIfError(root);

			// ReSharper disable once ExceptionNotDocumentedOptional
			Result.Response = ParseResult(doc.DocumentElement);
		}
		else
		{
			// In non-XML mode the raw UTF-8 text of the received bytes is parsed without any error
			// or challenge check.
			Result.Response = ParseResult(Encoding.UTF8.GetString(requestState.ResponseData.ToArray()));
		}
	}

	private void ThrowIfError(XmlNode node)
	{
		// A reply with an "error" child becomes a CrownApiException, which Execute records as
		// Failed.
		var error = node["error"];

		if (error != null)
		{
			// ReSharper disable once ExceptionNotDocumented
			throw new CrownApiException(error["message"].InnerText);
		}
	}

	internal override void Failed(Exception exception = null)
	{
		// A request disposed while it ran (its core destroyed) has no result left to report.
		var result = Result;
		if (result == null)
		{
			return;
		}
		result.SetException(exception, RequestState.Failed);
		OnFinished(new FinishedEventArgs<T>(this, result));
	}

	internal override void ExecuteInternal(string requestData)
	{
		Execute(requestData);
		OnFinished();
	}

	protected RequestResult<T> Execute(string requestData)
	{
		try
		{
			// The lock makes the Executing check and set one step, so a second concurrent Execute
			// on the same instance throws instead of running.
			lock (locker)
			{
				if (Executing)
				{
					throw new InvalidOperationException("Request.Execute failed. Already executing.");
				}

				CheckDisposed();

				Validate.IsNotNull("Channel", Channel, "Execute");

				var requestUrl = Channel.ApiCore.ApiBaseUrl;

				Validate.IsNotNullOrEmpty("requestUrl", requestUrl, "Execute");

				crownRequest.Initialize(requestUrl);

				requestState = new AsyncRequestState();
				Result = new RequestResult<T>();
				Executing = true;
			}

			startTime = DateTime.Now;

			// The body is sent form-encoded as a single "request" field holding the escaped XML.
			using (var writer = new StreamWriter(crownRequest.GetRequestStream()))
			{
				writer.Write("request=" + requestData.UriEscape());
				writer.Flush();
			}

			if (DebugMode)
			{
				// ReSharper disable once ExceptionNotDocumentedOptional
				Log.Debug($"Executing request: channel=\"{Channel.Name}\"; request=\"{Name}\"; dataLength={requestData?.Length};");
			}

			// Stays true unless ResponseCallback reads the whole body, so a wait that ends without
			// a complete read counts as a timeout.
			timedOut = true;

			crownRequest.BeginGetResponse(ResponseCallback, requestState);

			// Blocks for at most TimeoutMillis; ResponseCallback sets the event on every path,
			// including errors.
			allDone?.WaitOne(TimeoutMillis);

			crownRequest.CloseResponse();

			// Any state other than None means the callback already recorded a failure or an abort,
			// so the response is not processed.
			if (Result.State == RequestState.None)
			{
				if (timedOut)
				{
					RequestTimeout();
				}
				else
				{
					ProcessResponse(requestState.ResponseData);

					requestState.ResponseData.Clear();
					requestState = null;
				}
			}
		}
		catch (WebException ex)
		{
			Result.SetException(ex, RequestState.FailedHttp);
			Channel.ApiCore.Monitor?.RegisterEvent(MonitorLevel.Warning, ex);

			// ReSharper disable once ExceptionNotDocumentedOptional
			ApiErrorReporter.Instance.RaiseError(Channel.ApiCore, GetType(),
				$"WebError in Request.Execute: channel=\"{Channel.Name}\"; request=\"{Name}\"; status=\"{ex.Status}\";", ex);

			// A cancelled request is an abort, so a thread blocked in Abort gets released.
			if (ex.Status == WebExceptionStatus.RequestCanceled)
			{
				ApiChannelAbortWaiter.Instance.SignalAbortWaiter(Channel);
			}
		}
		// ReSharper disable once CatchAllClause
		catch (Exception ex)
		{
			Result.SetException(ex, RequestState.Failed);
			Channel.ApiCore.Monitor?.RegisterEvent(MonitorLevel.Warning, ex);

			// ReSharper disable once ExceptionNotDocumentedOptional
			ApiErrorReporter.Instance.RaiseError(Channel.ApiCore, GetType(),
				$"Error in Request.Execute: channel=\"{Channel.Name}\"; request=\"{Name}\";", ex);
		}
		finally
		{
			endTime = DateTime.Now;
			Result.RunningTime = RunningTime;
			Executing = false;
		}

		try
		{
			allDone?.Reset();
		}
		// ReSharper disable once CatchAllClause
		catch
		{
			Log.Warn("Failed resetting allDone wait event in Execute().");
		}

		if (reAuthSucceeded)
		{
			reAuthSucceeded = false;
			return Execute(BuildXml());
		}

		// This runs after the catch blocks as well, so whether the earlier failure state survives
		// depends on how SetState treats it.
		Result.SetState(RequestState.Success);

		return Result;
	}

	public override void Abort(string reason)
	{
		// ReSharper disable once ExceptionNotDocumentedOptional
		Log.Warn($"Aborting request: channel=\"{Channel.Name}\"; request=\"{Name}\"; reason=\"{reason}\";");

		// The Aborted state is set first so ResponseCallback ignores the WebException that the
		// abort then causes.
		Result.SetState(RequestState.Aborted);

		lock (locker)
		{
			if (Executing)
			{
				ApiChannelAbortWaiter.Instance.ResetAbortWaiter(Channel);
				crownRequest?.Abort();
				// Waits until the cancellation reaches a WebException handler that signals the
				// abort waiter.
				ApiChannelAbortWaiter.Instance.BlockUntilAborted(Channel);

				// ReSharper disable once ExceptionNotDocumentedOptional
				Log.Warn($"Request abort finished: channel=\"{Channel.Name}\"; request=\"{Name}\"; reason=\"{reason}\";");
			}
			else
			{
				crownRequest?.Abort();
			}
		}
	}

	/// <summary>
	/// Runs on a thread-pool thread; it must always set allDone or Execute waits for the full
	/// timeout.
	/// </summary>
	private async void ResponseCallback(IAsyncResult asyncResult)
	{
		try
		{
			var state = (AsyncRequestState)asyncResult.AsyncState;

			crownRequest.EndGetResponse(asyncResult);
			Result.SetHttpResponseCode(crownRequest.GetResponseStatusCode());

			using (var responseStream = crownRequest.GetResponseStream())
			{
				int read;

				while ((read = await responseStream.ReadAsync(state.BufferRead, 0, AsyncRequestState.BufferSize)) > 0)
				{
					for (var i = 0; i < read; i++)
					{
						state.ResponseData.Add(state.BufferRead[i]);
					}
				}

				// Set only after the stream is read to the end; an exception part-way leaves it
				// true.
				timedOut = false;
				responseStream.Close();
			}
		}
		catch (WebException ex)
		{
			if (Result.State != RequestState.Aborted)
			{
				Result.SetHttpResponseCode((int?)(ex.Response as HttpWebResponse)?.StatusCode ?? 0);
				ex.Response?.Close();
				Result.SetException(ex, RequestState.FailedHttp);

				if (ex.Status == WebExceptionStatus.RequestCanceled)
				{
					ApiChannelAbortWaiter.Instance.SignalAbortWaiter(Channel);
				}
				else
				{
					Channel.ApiCore.Monitor?.RegisterEvent(MonitorLevel.Warning, ex);

					// ReSharper disable once ExceptionNotDocumentedOptional
					ApiErrorReporter.Instance.RaiseError(Channel.ApiCore, GetType(),
						$"WebError in ResponseCallback: channel=\"{Channel.Name}\"; request=\"{Name}\"; status=\"{ex.Status}\"; httpResult=\"{HttpLogString}\"",
						ex);
				}
			}
		}
		// ReSharper disable once CatchAllClause
		catch (Exception ex)
		{
			Result.SetException(ex, RequestState.Failed);
			Channel.ApiCore.Monitor?.RegisterEvent(MonitorLevel.Warning, ex);

			// ReSharper disable once ExceptionNotDocumentedOptional
			ApiErrorReporter.Instance.RaiseError(Channel.ApiCore, GetType(),
				$"Error in ResponseCallback: channel=\"{Channel.Name}\"; request=\"{Name}\"; httpResult=\"{HttpLogString}\"", ex);
		}

		try
		{
			allDone?.Set();
		}
		// ReSharper disable once CatchAllClause
		catch
		{
			Log.Warn("Failed setting allDone wait event in ResponseCallback().");
		}
	}

	private void RequestTimeout()
	{
		Result.SetState(RequestState.Timeout);
		Abort("Timeout");
	}

	protected override void DoDispose()
	{
		if (allDone != null)
		{
			allDone.Dispose();
			allDone = null;
		}

		if (reAuthWaiter != null)
		{
			reAuthWaiter.Dispose();
			reAuthWaiter = null;
		}

		// The wait handles are already gone at this point, so a callback still running relies on
		// the null-conditional calls to skip them.
		if (Executing)
		{
			Abort("Disposing");
		}

		Result = null;
	}

	/// <summary>
	/// Runs on the request thread that got the challenge and blocks it until re-login ends. Only
	/// the thread that wins the lock does this; the others return at once.
	/// </summary>
	protected virtual void StartReAuthentication(AuthenticationNonce nonce)
	{
		if (!TryEnterReAuthLock())
		{
			return;
		}

		try
		{
			// The handler stays attached until every channel is paused, and then starts the login.
			Channel.ApiCore.ChannelStateChanged += ReAuthWaitForChannelPause;

			// Pause all channels.
			Channel.ApiCore.LongPollingChannel.Pause(StateChangeStrategy.AbortAllRunningRequestsImmediately);
			Channel.ApiCore.PauseAllChannels(StateChangeStrategy.WaitForCurrentRequestsToFinish);

			// Wait here, until all are paused and we received the starter signal.
			// ReSharper disable once ExceptionNotDocumentedOptional
			reAuthWaiter.WaitOne();
		}
		// ReSharper disable once CatchAllClause
		catch (Exception ex)
		{
			// Should not happen...
			// ReSharper disable once ExceptionNotDocumentedOptional
			Log.Error($"Error starting reauthentication: objectDisposed={IsDisposed};", exception: ex);
		}
		finally
		{
			// Continue with responsecallback() and proceed with requests.
			ReleaseReAuthLock();
		}
	}

	/// <summary>
	/// The wait handle may already be disposed by the time a login callback arrives, so errors are
	/// logged and not thrown.
	/// </summary>
	private void SafeSignalReAuthWaiter([CallerMemberName] string caller = null)
	{
		try
		{
			reAuthWaiter?.Set();
		}
		// ReSharper disable once CatchAllClause
		catch (Exception ex)
		{
			// ReSharper disable once ExceptionNotDocumentedOptional
			Log.Error($"Error signalling reAuthWaiter: calledFrom=\"{caller}\"; objectDisposed={IsDisposed};", exception: ex);
		}
	}

	private void ReAuthCompleted(RequestResult result)
	{
		if (result == null || Channel?.ApiCore == null)
		{
			// Failure in variable state (shutting down client...). Stop.
			Log.Warn("Cannot process ReAuthCompleted. Result or ApiCore is null. Returning.");
			// With no result or no ApiCore nothing can continue, so pending retries are dropped.
			// The waiter is signalled so the blocked thread is released.
			Delayed.Kill(this);
			SafeSignalReAuthWaiter();
			return;
		}

		// ReSharper disable once ExceptionNotDocumentedOptional
		Log.Info($"ReAuthentication completed: success={result.Success};");

		// We may shut down if there is no need for reauth. Otherwise, we
		// try again do to minor http problems.
		if (result.Success)
		{
			reAuthSucceeded = true;
			try
			{
				// Start channels and proceed with requests.
				Channel.ApiCore.StartAllChannels();
			}
			// ReSharper disable once CatchAllClause
			catch (Exception ex)
			{
				// ReSharper disable once ExceptionNotDocumentedOptional
				Log.Error($"Error starting all channels. HttpResponseCode={result.HttpResponseCode}; ResponseText={result.ResponseText};" +
				          $" State={result.State};", exception: ex);
			}
			finally
			{
				Delayed.Kill(this);
				SafeSignalReAuthWaiter();
			}
		}
		else
		{
			try
			{
				string message;
				var state = CoreState.FailedTemp;

				if (result.State == RequestState.FailedHttp)
				{
					message = $"ReAuthentication error {result.HttpResponseCode} ({result.ResponseText}) occurred.";
				}
				else
				{
					message = $"ReAuthentication error of type \"{result.State}\" occurred.";
				}

				// A 401 means the credentials are refused, so the failure is marked permanent and
				// no retry is scheduled.
				if (result.HttpResponseCode == 401)
				{
					// If password is wrong, (401), we stop authentication.
					state = CoreState.FailedPerm;
				}
				else
				{
					message += $" Retrying in {REAUTH_RETRY_WAIT_TIMEOUT_MILLIS}ms.";
				}

				// ReSharper disable once ExceptionNotDocumentedOptional
				ApiErrorReporter.Instance.RaiseError(Channel.ApiCore, GetType(), message, result.Exception, newCoreState: state);
			}
			// ReSharper disable once CatchAllClause
			catch (Exception ex)
			{
				// Should not happen...
				// ReSharper disable once ExceptionNotDocumentedOptional
				Log.Error("Error handling authentication error.", exception: ex);
			}

			if (result.HttpResponseCode == 401)
			{
				// If password is wrong, (401), we stop authentication.
				Delayed.Kill(this);
				SafeSignalReAuthWaiter();
			}
			else
			{
				// Any other failure tries to log in again after REAUTH_RETRY_WAIT_TIMEOUT_MILLIS,
				// as long as the channels are still paused.
				Delayed.RunSoonest(
					this,
					REAUTH_RETRY_WAIT_TIMEOUT_MILLIS,
					(state, elapsed) =>
					{
						// ReSharper disable once EmptyGeneralCatchClause
						try
						{
							TryNewLogin();
						}
						// ReSharper disable once CatchAllClause
						catch
						{
							// Silence, but release the thread blocked in StartReAuthentication.
							SafeSignalReAuthWaiter();
						}
					});
			}
		}
	}

	private void ReAuthWaitForChannelPause(object sender, ChannelStateChangedEventArgs e)
	{
		// ReSharper disable once ExceptionNotDocumentedOptional
		Log.Debug($"ReAuthentication channel waiter received channel state change: channel=\"{e.Channel.Name}\"; state=\"{e.State}\";");

		if (Channel.ApiCore.AreAllChannelsInState(ChannelState.Paused))
		{
			// ReSharper disable once ExceptionNotDocumentedOptional
			Log.Info("All channels are paused now.");
			Channel.ApiCore.ChannelStateChanged -= ReAuthWaitForChannelPause;
			TryNewLogin();
		}
	}

	/// <summary>
	/// If some channel is no longer paused, the blocked thread is released without logging in.
	/// </summary>
	private void TryNewLogin()
	{
		// Need new auth token ("Reauthenticate").
		if (Channel.ApiCore.AreAllChannelsInState(ChannelState.Paused))
		{
			Channel.ApiCore.Login((req, result) => ReAuthCompleted(result));
		}
		else
		{
			SafeSignalReAuthWaiter();
		}
	}

	private void BlockForReauthenticationIfRequired(XmlDocument doc)
	{
		var sub = doc.DocumentElement["authenticationChallenge"];

		if (sub != null)
		{
			// ReSharper disable once ExceptionNotDocumentedOptional
			Log.Info($"\"authenticationChallenge\" received. Starting reauthentication: channel=\"{Channel.Name}\"; request=\"{Name}\";");

			// ReSharper disable once ExceptionNotDocumented
			var auth = (AuthenticationNonce)new AuthenticationNonce().ParseXml(sub);

			// Will block.
			StartReAuthentication(auth);
		}
	}
}
