/*
 * Runs code analysis for the document open in an editor, but only while the license enables the
 * IDE feature, and reports results through two events. A run starts whenever the editor gains
 * focus or the code file suggests an update; suggestions pass through a 1 ms throttle and are
 * posted to the editor's dispatcher. Each new run cancels the previous run's token, so only the
 * newest finished result becomes Analysis and raises AnalysisUpdated. That result also feeds a 300
 * ms throttle that raises AnalysisStabilized once results stop arriving. If the feature is off at
 * construction, a license-change handler can turn analysis on later.
 */
using System;
using System.Diagnostics;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using RalneRa.ProjectSystem;
using RalneRa.Licensing;
using RalneRa.Tools;
using Trace = System.Diagnostics.Trace;

namespace RalneRa.UI.Panes.CodeEditor.Services
{
	public sealed class AnalysisChangedArgs : EventArgs
	{
		public AnalysisChangedArgs(IAnalysis analysis,bool requested)
		{
			Requested=requested;
			Analysis=analysis;
		}
		public bool Requested {get;}
		public IAnalysis Analysis {get;}
	}

	internal sealed class AnalysisService:IDisposable
	{
		private readonly CodeEditor editor;
		private readonly CodeFile codeFile;
		private readonly QSLicenser licenser;
		/// <summary>
		/// Gates both Format and UpdateAnalysisAsync; it is set from the current license and
		/// refreshed by Licenser_CurrentLicenseChanged.
		/// </summary>
		private bool isEnabled=false;
		/// <summary>
		/// Replaced on every run, and the old one is cancelled, which marks any earlier run still
		/// awaiting as stale.
		/// </summary>
		private CancellationTokenSource _cts;
		private readonly TimeSpan FirstPassPeriod=TimeSpan.FromMilliseconds(1);
		/// <summary>
		/// Throttle waits for 300 ms of quiet: updates at 0, 100 and 250 ms give one
		/// AnalysisStabilized near 550 ms, carrying the 250 ms argument.
		/// </summary>
		private readonly TimeSpan StabilizationPeriod=TimeSpan.FromMilliseconds(300);
		private Subject<AnalysisChangedArgs> analysisFirstPassSubject=new Subject<AnalysisChangedArgs>();
		private Subject<AnalysisChangedArgs> analysisStabilizedSubject=new Subject<AnalysisChangedArgs>();

		public event EventHandler<AnalysisChangedArgs> AnalysisUpdated;
		public event EventHandler<AnalysisChangedArgs> AnalysisStabilized;

		public AnalysisService(CodeEditor editor, QSLicenser licenser)
		{
			this.editor=editor;
			this.licenser=licenser;
			// Nothing is wired up unless the document is a CodeFile, and codeFile then stays null.
			if(editor.Document is CodeFile cf)
			{
				codeFile=cf;
				#pragma warning disable VSTHRD110
				UpdateAnalysisAsync(false);
				analysisFirstPassSubject
					.Throttle(FirstPassPeriod)
					.Subscribe(a=>
					{
						// Throttle emits on a timer thread, so the work is posted to the editor's
						// UI dispatcher.
						editor.Dispatcher.BeginInvoke((Action)(()=>
						{
							UpdateAnalysisAsync(false);
						}));
					});

				codeFile.UpdateAnalysisSuggested+=CodeFile_UpdateAnalysisSuggested;
				editor.GotFocus+=Editor_GotFocus;
				// A null license counts as the feature being disabled.
				if(licenser.CurrentLicense?.IsFeatureEnabled(RalneRa.Tools.Features.IDEFeatures)??false)
				{
					isEnabled=true;
				}
				else
				{
					licenser.CurrentLicenseChanged+=Licenser_CurrentLicenseChanged;
				}
				analysisStabilizedSubject
					.Throttle(StabilizationPeriod)
					.Subscribe(a=>
					{
						editor.Dispatcher.BeginInvoke((Action)(()=>
						{
							AnalysisStabilized?.Invoke(this,a);
						}));
					});
				#pragma warning restore VSTHRD110
			}
		}
		private void Licenser_CurrentLicenseChanged(object sender, EventArgs e)
		{
			isEnabled=licenser.CurrentLicense?.IsFeatureEnabled(RalneRa.Tools.Features.IDEFeatures)??false;
		}
		private void Editor_GotFocus(object sender,System.Windows.RoutedEventArgs e)
		{
			#pragma warning disable VSTHRD110
			UpdateAnalysisAsync(false);
			#pragma warning restore VSTHRD110
		}
		private void CodeFile_UpdateAnalysisSuggested(object sender, EventArgs e)
		{
			analysisFirstPassSubject.OnNext(null);
		}

		public IAnalysis Analysis { get; private set; }

		public void Format()
		{
			if(isEnabled)
			{
				try
				{
					codeFile.Format();
					// The caret offset is saved, so it can be put back after the editor's whole
					// text is replaced with the formatted contents.
					int n=editor.Document.SelectionStart;
					editor.avalonEditor.TextArea.Document.Text=editor.Document.Contents;
					editor.avalonEditor.SelectionStart=n;
				}
				catch(Exception exc)
				{
				}
			}
		}

		public async Task UpdateAnalysisAsync(bool isExplicit)
		{
			// An explicit request while disabled goes to EnsureAccess, and the run below still
			// needs isEnabled to be true.
			if(!isEnabled&isExplicit)
			{
				licenser.EnsureAccess(RalneRa.Tools.Features.IDEFeatures);
			}
			if(isEnabled)
			{
				AsyncHelper.CaptureContext();
				if(_cts!=null)
				{
					_cts.Cancel();
					//the new one will be created by the new request
				}
				_cts=new CancellationTokenSource();
				try
				{
					CancellationToken token=_cts.Token;
					var sw = new Stopwatch();
					sw.Start();
					var a=await codeFile.AnalyzeAsync(token);
					sw.Stop();
					Trace.WriteLine($"Analyzed in {sw.ElapsedMilliseconds}ms");
					// A newer run that started during the await has cancelled this token, so this
					// older result is dropped.
					if(!token.IsCancellationRequested)
					{
						Analysis=a;
						var arg=new AnalysisChangedArgs(a,isExplicit);
						AnalysisUpdated?.Invoke(this,arg);
						analysisStabilizedSubject.OnNext(arg);
					}
				}
				catch(Exception exc)
				{
				}
			}
		}

		/// <summary>
		/// Removes the three handlers that the constructor may have attached.
		/// </summary>
		public void Dispose()
		{
			if(codeFile!=null)
				codeFile.UpdateAnalysisSuggested-=CodeFile_UpdateAnalysisSuggested;
			editor.GotFocus-=Editor_GotFocus;
			licenser.CurrentLicenseChanged-=Licenser_CurrentLicenseChanged;
		}
	}
}
