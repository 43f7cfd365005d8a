/*
 * Drives a managed debugging session through the MDbg engine. It attaches to a process, tracks
 * whether the target is running, paused or detached, and exposes threads, frames, locals,
 * expression values, breakpoints and stepping as tasks. Reads, steps and breakpoint edits are
 * queued on the primary runner, while stop, break, terminate and detach requests go to the
 * secondary runner. Do queues a job that waits on the target's handle until it stops, then calls
 * OnPaused or OnDetached; these refresh the thread snapshot, stop reason and current exception
 * before State changes and StateChanged fires. Breakpoints follow an external breakpoint store
 * through its added and removed events, from Attach until OnDetached.
 */
using Microsoft.Samples.Debugging.CorDebug.NativeApi;
using Microsoft.Samples.Debugging.CorSymbolStore;
using Microsoft.Samples.Debugging.MdbgEngine;
using RalneRa.Utils;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Thread = RalneRa.Debugger.Thread;

namespace RalneRa.Debugger
{
	public class DebuggerEngine
	{
		/// <summary>
		/// Having two runners lets a stop request be queued on secondaryRunner while a job on
		/// runner may still be waiting for the target to stop.
		/// </summary>
		private readonly MtaRunner runner = new MtaRunner("primary");
		private readonly MtaRunner secondaryRunner = new MtaRunner("secondary");
		private IBreakpointStore breakpointStore;
		MDbgEngine engine = new MDbgEngine();
		public MDbgProcess dbgProcess;
		private TargetState state;
		private ISourceFileStore files;
		/// <summary>
		/// OnPaused rebuilds this snapshot on each pause; it stays empty until the first pause.
		/// </summary>
		private Thread[] threads = new Thread[0];
		/// <summary>
		/// While this is true, State still changes but StateChanged is not raised. It is set around
		/// the stop, edit and resume sequence for breakpoint changes made while the target runs.
		/// </summary>
		private bool noEvents;
		/// <summary>
		/// This is set while the store is rewritten with a relocated breakpoint, so the handlers
		/// ignore the store's own Added and Removed events for that rewrite.
		/// </summary>
		private bool updatingBreakpoint;

		public event EventHandler StateChanged;

		public VarValue Exception { get; private set; }

		public StopReason StopReason { get; private set; }

		/// <summary>
		/// The setter ignores assignments of the current value, so StateChanged fires only on a
		/// real transition.
		/// </summary>
		public TargetState State
		{
			get
			{
				return state;
			}

			set
			{
				if (state != value)
				{
					state = value;
					logger.Trace("Debugger state = " + value);
					if (!noEvents)
					{
						StateChanged?.Invoke(this, EventArgs.Empty);
					}
				}
			}
		}

		/// <summary>
		/// Exceptions are rendered through InvokeToString, which runs ToString in the target; other
		/// values go through ToStringValue. displayName falls back to the value's own name.
		/// </summary>
		private VarValue ToVarValue(string expression, MDbgValue a, int threadId, int frameIndex, bool isException = false, string displayName = null)
		{
			displayName = displayName ?? a.Name;
			var stringValue = isException ? a.InvokeToString() : ToStringValue(a, expression);
			return new VarValue(threadId, frameIndex, displayName, expression, a.TypeName, stringValue, a.IsArrayType, a.IsComplexType, a.IsNull, a.IsProperty, a.IsPrivate, a.IsStatic, this);
		}

		/// <summary>
		/// Walks the chain of named fields and converts the last field's string form to T. For
		/// example, ("m_dateTime", "dateData") reads a.m_dateTime.dateData.
		/// </summary>
		private T GetSubFieldValue<T>(MDbgValue value, params string[] subExpressions)
		{
			MDbgValue val = value;
			foreach (var subExp in subExpressions)
			{
				val = val.GetField(subExp, true);
			}
			return (T)Convert.ChangeType(val.GetStringValue(false), typeof(T));
		}

		/// <summary>
		/// Rebuilds readable text for a few types from their internal fields. The expression is
		/// used only to extend the path when recursing into a nullable's value.
		/// </summary>
		private string ToStringValue(MDbgValue a, string expression)
		{
			if (a.TypeName == typeof(DateTime).FullName)
			{
				// The packed dateData field is decoded with DateTime.FromBinary and then shown in
				// UTC.
				var binary = GetSubFieldValue<ulong>(a, "dateData");
				var dateTime = DateTime.FromBinary((long)binary);
				dateTime = dateTime.ToUniversalTime();
				return dateTime.ToString();
			}
			else if (a.TypeName == ("decimal"))
			{
				return a.InvokeToString();
			}
			else if (a.TypeName == typeof(DateTimeOffset).FullName)
			{
				var binary = GetSubFieldValue<ulong>(a, "m_dateTime", "dateData");
				var dateTime = DateTime.FromBinary((long)binary);
				// The offset in minutes is added to the stored clock value, so a stored 10:00 with
				// m_offsetMinutes 120 is shown as 12:00.
				var offset = GetSubFieldValue<int>(a, "m_offsetMinutes");
				dateTime = dateTime.AddMinutes(offset);
				return dateTime.ToString();
			}
			else if (a.TypeName.StartsWith("System.Nullable`1<") || a.TypeName.StartsWith("System.Nullable<"))
			{
				// Reads hasValue first. When it is true, the inner value is formatted recursively
				// with ".value" appended to the expression; otherwise "<null>" is shown.
				var hasValue = GetSubFieldValue<bool>(a, "hasValue");
				if (hasValue)
				{
					var exp = expression + ".value";
					return ToStringValue(a.GetField("value", true), exp);
				}
				else
				{
					return "<null>";
				}
			}
			else
			{
				return a.GetStringValue(false);
			}
		}

		public IEnumerable<Thread> Threads => threads;

		public StopOnExceptions StopOnExceptions
		{
			get
			{
				// StopOnException is checked first, so the getter reports All whatever
				// StopOnUnhandledException holds.
				return engine.Options.StopOnException ? StopOnExceptions.All
					 : engine.Options.StopOnUnhandledException ? StopOnExceptions.Unhandled
					 : StopOnExceptions.No;
			}
			set
			{
				// Setting All leaves StopOnUnhandledException as it was; the getter still reports
				// All because of the check order above.
				if (value == StopOnExceptions.All)
				{
					engine.Options.StopOnException = true;
				}
				else if (value == StopOnExceptions.Unhandled)
				{
					engine.Options.StopOnException = false;
					engine.Options.StopOnUnhandledException = true;
				}
				else // no
				{
					engine.Options.StopOnException = false;
					engine.Options.StopOnUnhandledException = false;
				}
			}
		}

		public async Task<IEnumerable<Frame>> GetFramesAsync(int threadId)
		{
			return await Read(() => GetFrames(threadId), "GetFrames");
		}

		private MDbgThread GetThread(int id)
		{
			return dbgProcess.Threads.GetThreadFromThreadId(id);
		}

		public IEnumerable<Frame> GetFrames(int threadId)
		{
			if (dbgProcess.Threads.Active.HaveCurrentFrame)
			{
				var fr = dbgProcess.Threads.Active.CurrentFrame;
			}

			var thread = GetThread(threadId);
			// ToList reads the frames now rather than when the caller enumerates them.
			return thread.Frames.Select((mf, i) =>
			{
				var mSP = mf.SourcePosition;
				var sp = files.TryGetSourceFile(mSP?.Path).Map(sf =>
				{
					var char1 = ToCharIndex(sf.Text, mSP.StartLine, mSP.StartColumn);
					var char2 = ToCharIndex(sf.Text, mSP.EndLine, mSP.EndColumn);
					return new SourcePosition(sf, char1, char2 - char1);
				}).Reduce(() => null);
				return new Frame(thread.Id, i, mf.Function?.FullName, sp, this);
			}).ToList();
		}

		public Task<IReadOnlyCollection<VarValue>> GetLocalsAsync(int threadId, int frameIndex)
		{
			return Read(() => GetLocals(threadId, frameIndex), "List locals");
		}

		/// <summary>
		/// Takes the frame by index from the top of the thread's stack. Frames that are not managed
		/// or have no function yield an empty list.
		/// </summary>
		public IReadOnlyCollection<VarValue> GetLocals(int threadId, int frameIndex)
		{
			MDbgFrame frame = GetThread(threadId).Frames.ElementAt(frameIndex);
			List<VarValue> args = new List<VarValue>();
			if (frame.IsManaged && (frame.Function != null))
			{
				MDbgFunction function = frame.Function;
				// These functions keep their variables as fields of their single argument, so
				// locals are taken from those fields and resolved as "this." plus the field name.
				if (function.IsAsyncOrEnumerator())
				{
					var mVars = function.GetArguments(frame).Single().GetFields().ToArray();
					// A field named like "<>4__this" is shown as "this", and fields without '<'
					// are shown under their own names.
					var thisProp = mVars.SingleOrDefault(f => Regex.IsMatch(f.Name, "\\<\\>\\d+__this"));
					var varProps = mVars.Where(f => !f.Name.Contains("<")).ToArray();
					// Fields starting with a bracketed name get that name for display, e.g.
					// "<count>5__2" shows as "count". "<>4__this" has nothing between the
					// brackets, so it is not matched again here.
					var shorts = mVars
						.Select(f => new { f, match = Regex.Match(f.Name, "^\\<(?'varName'[^>]+)\\>") })
						.Where(x => x.match.Success)
						.ToDictionary(x => x.f, x => x.match.Groups["varName"].Value);

					varProps.ForEach(mv => args.Add(ToVarValue("this." + mv.Name, mv, threadId, frameIndex)));
					if (thisProp != null)
					{
						args.Add(ToVarValue("this." + thisProp.Name, thisProp, threadId, frameIndex, displayName: "this"));
					}

					shorts.ForEach(x => args.Add(ToVarValue("this." + x.Key.Name, x.Key, threadId, frameIndex, displayName: x.Value)));
				}
				else
				{
					// Arguments and locals are read in separate try blocks, so a failure in one
					// still lists the other. Names starting with "CS$" are left out, and errors
					// are only traced.
					try
					{
						function
							.GetArguments(frame)
							.Where(x => !x.Name.StartsWith("CS$"))
							.Select(x => ToVarValue(x.Name, x, threadId, frameIndex))
							.ForEach(x => args.Add(x));
					}
					catch (Exception ex)
					{
						logger.Trace("Error: " + ex.Message + ", StackTrace: " + ex.StackTrace);
					}

					try
					{
						frame.Function
							.GetActiveLocalVars(frame)
							.Where(x => !x.Name.StartsWith("CS$"))
							.Select(x => ToVarValue(x.Name, x, threadId, frameIndex))
							.ForEach(x => args.Add(x));
					}
					catch (Exception ex)
					{
						logger.Trace("Error: " + ex.Message + ", StackTrace: " + ex.StackTrace);
					}
				}
			}
			return args;
		}

		public Task Attach(string processName, ISourceFileStore sourceFiles, IBreakpointStore breakpointStore, string runtimeVersion = "v4.0.30319")
		{
			// Single throws unless exactly one process has this name.
			return Attach(Process.GetProcessesByName(processName).Single().Id, sourceFiles, breakpointStore, runtimeVersion);
		}

		/// <summary>
		/// Stores both stores and starts both runners. On the primary runner it then attaches,
		/// reports Running, replays each stored breakpoint before subscribing to store changes, and
		/// waits for the first stop before setting Just My Code flags.
		/// </summary>
		public async Task Attach(int processId, ISourceFileStore sourceFiles, IBreakpointStore breakpointStore, string runtimeVersion = "v4.0.30319")
		{
			this.breakpointStore = breakpointStore;
			this.files = sourceFiles;
			secondaryRunner.Start();
			runner.Start();
			await runner.Enque(() =>
			{
				dbgProcess = engine.Attach(processId, runtimeVersion);

				OnRunning();

				foreach (var b in breakpointStore.Breakpoints)
				{
					DoAddBreakpoint(b.Path, b.Line);
				}

				breakpointStore.BreakpointAdded += BreakpointStore_BreakpointAdded;
				breakpointStore.BreakpointRemoved += BreakpointStore_BreakpointRemoved;

				// Blocks the runner until the target stops after Go.
				dbgProcess.Go().WaitOne();

				foreach (var m in dbgProcess.Modules.OfType<MDbgModule>())
				{
					SetModuleJMC(m);
				}

				dbgProcess.ModuleSymbolsUpdated += DbgProcess_ModuleSymbolsLoaded;
				// Assigns the field rather than State, so this transition raises no StateChanged.
				state = TargetState.Paused;
			}, "Attach");
		}

		private void DbgProcess_ModuleSymbolsLoaded(MDbgModule module)
		{
			SetModuleJMC(module);
		}

		/// <summary>
		/// A module counts as user code when it has a symbol file. Failures are traced per module,
		/// so the loop in Attach still sets the remaining modules.
		/// </summary>
		private static void SetModuleJMC(MDbgModule m)
		{
			try
			{
				bool isUserCode = m.SymbolFilename != null;
				m.CorModule.SetJmcStatus(isUserCode, null);
			}
			catch (Exception ex)
			{
				logger.Trace("Error setting JMC flag for module '" + m.CorModule.Name + "'. Message: " + ex.Message + ", StackTrace: " + ex.StackTrace);
			}
		}

		/// <summary>
		/// Skips removals caused by relocating a breakpoint. Errors are logged here because an
		/// async void handler cannot pass them to a caller.
		/// </summary>
		private async void BreakpointStore_BreakpointRemoved(object sender, BreakpointEventArgs e)
		{
			if (!updatingBreakpoint)
			{
				try
				{
					await RemoveBreakpointAsync(e.Breakpoint.Path, e.Breakpoint.Line);
				}
				catch (Exception ex)
				{
					logger.Warn($"Error while removing breakpoint in file '{e.Breakpoint.Path}' (line {e.Breakpoint.Line}). Message: {ex.Message}, StackTrace: {ex.StackTrace}");
				}
			}
		}

		private async void BreakpointStore_BreakpointAdded(object sender, BreakpointEventArgs e)
		{
			if (!updatingBreakpoint)
			{
				Breakpoint actualBreakpoint = default(Breakpoint);
				var success = false;
				try
				{
					actualBreakpoint = await SetBreakpointAsync(e.Breakpoint.Path, e.Breakpoint.Line);
					success = true;
				}
				catch
				{
					logger.Warn($"Error while setting breakpoint in file '{e.Breakpoint.Path}' (line {e.Breakpoint.Line})");
				}
				if (success && actualBreakpoint != e.Breakpoint)
				{
					// Handle gracefully if the actual breakpoint location differs (e.g. if an empty line was specified, which would fail)
					updatingBreakpoint = true;
					breakpointStore.Remove(e.Breakpoint);
					breakpointStore.Add(actualBreakpoint.Path, actualBreakpoint.Line);
					updatingBreakpoint = false;
				}
			}
		}

		public async Task<VarValue> ResolveAsync(string expression, int? threadId, int? frameIndex)
		{
			return (await ResolveAsync(new[] { expression }, threadId, frameIndex)).Single();
		}

		public Task<IEnumerable<VarValue>> ResolveAsync(IEnumerable<string> expressions, int? threadId, int? frameIndex)
		{
			return Read(() => Resolve(expressions, threadId, frameIndex), "ResolveExpression: " + string.Join(";", expressions));
		}

		public VarValue Resolve(string expression, int threadId, int frameIndex)
		{
			return Resolve(new[] { expression }, threadId, frameIndex).Single();
		}

		/// <summary>
		/// Without a thread and frame, every expression gets a "&lt;no frame&gt;" placeholder.
		/// Otherwise all expressions are resolved first and then formatted. A failed resolution or
		/// formatting yields an "&lt;invalid expression&gt;" value, so one bad expression does not
		/// stop the rest.
		/// </summary>
		public IEnumerable<VarValue> Resolve(IEnumerable<string> expressions, int? threadId, int? frameIndex)
		{
			if (!frameIndex.HasValue || !threadId.HasValue)
				return expressions.Select(exp => new VarValue(threadId, frameIndex, exp, exp, "<no frame>", "<no frame>", false, false, false, false, false, false, this)).ToArray();

			var thread = GetThread(threadId.Value);
			// ElementAtOrDefault gives a null frame when the index is past the end of the stack,
			// and that null is passed on to ResolveExpression.
			MDbgFrame frame = thread.Frames.ElementAtOrDefault(frameIndex.Value);
			return expressions
				.Select(exp =>
				{
					try
					{
						return new { exp, frame, var = dbgProcess.ResolveExpression(exp, frame), Exception = default(Exception) };
					}
					catch (Exception e)
					{
						return new { exp, frame, var = default(MDbgValue), Exception = e };
					}
				})
				.ToList()
				.Select(x =>
				{
					if (x.Exception != null)
					{
						return new VarValue(threadId.Value, frameIndex.Value, x.exp, x.exp, "<Invalid expression>", "<invalid expression>", false, false, false, false, false, false, this);
					}
					try
					{
						return ToVarValue(x.exp, x.var, threadId.Value, frameIndex.Value);
					}
					catch
					{
						return new VarValue(threadId.Value, frameIndex.Value, x.exp, x.exp, "<Invalid expression>", "<invalid expression>", false, false, false, false, false, false, this);
					}
				})
				.ToList();
		}

		/// <summary>
		/// Complex values list their fields and properties as "path.name", and array items append
		/// their name to the path without a dot. Other values, including a null result, have no
		/// children.
		/// </summary>
		public IEnumerable<VarValue> ResolveChildren(string path, int threadId, int frameIndex)
		{
			var frame = GetThread(threadId).Frames.ElementAt(frameIndex);
			var var = dbgProcess.ResolveExpression(path, frame);
			if (var?.IsComplexType == true)
			{
				var props = var.GetProperties(null);
				return var.GetFields().Union(props).Select(mv => ToVarValue(path + "." + mv.Name, mv, threadId, frameIndex)).ToArray();
			}
			else if (var?.IsArrayType == true)
			{
				return var.GetArrayItems(int.MaxValue).Select(mv => ToVarValue(path + mv.Name, mv, threadId, frameIndex)).ToArray();
			}
			else
			{
				return Enumerable.Empty<VarValue>();
			}
		}

		public Task<IEnumerable<VarValue>> ResolveChildrenAsync(string path, int threadId, int frameIndex)
		{
			return Read(() => ResolveChildren(path, threadId, frameIndex), "Parent path: " + path);
		}

		/// <summary>
		/// Removes the step breakpoint, records the stop reason, snapshots each thread with its top
		/// function name and active flag, and captures the active thread's exception at frame 0.
		/// State is set last, so StateChanged handlers see the updated data.
		/// </summary>
		private void OnPaused()
		{
			tempBreakpoint?.Delete();

			if (dbgProcess.IsAlive)
			{
				logger.Trace("Debugger paused, stop reason: " + dbgProcess.StopReason?.ToString());
			}
			else
			{
				logger.Trace($"Debugger stopped (IsAlive: {dbgProcess.IsAlive}.");
			}

			StopReason = MapStopReason(dbgProcess.StopReason);

			MDbgThread activeThread = dbgProcess.Threads.HaveActive ? dbgProcess.Threads.Active : null;
			threads = dbgProcess.Threads
				.OfType<MDbgThread>()
				.Select(mt =>
				{
					string frameName = mt.HaveCurrentFrame ? mt.CurrentFrame.Function.FullName : "[no frames]";
					var isActive = mt == activeThread;
					return new Thread(mt.Id, frameName, isActive);
				}).ToArray();

			if (activeThread?.CurrentException?.IsNull == false)
			{
				Exception = ToVarValue("$exception", activeThread.CurrentException, activeThread.Id, 0, true);
			}
			else
			{
				Exception = null;
			}

			State = TargetState.Paused;
		}

		/// <summary>
		/// Checks run in order and the first match wins. A process exit is reported as Detach, and
		/// unlisted reasons as Other.
		/// </summary>
		private StopReason MapStopReason(object stopReason)
		{
			if (stopReason is StepCompleteStopReason) return StopReason.StepComplete;
			if (stopReason is ProcessExitedStopReason) return StopReason.Detach;
			if (stopReason is BreakpointHitStopReason) return StopReason.BreakpointHit;
			if (stopReason is AsyncStopStopReason) return StopReason.Break;
			if (stopReason is UserBreakStopReason) return StopReason.Break;
			if (stopReason is UnhandledExceptionThrownStopReason) return StopReason.UnhandledException;
			if (stopReason is ExceptionThrownStopReason) return StopReason.Exception;
			return StopReason.Other;
		}

		private void OnRunning()
		{
			State = TargetState.Running;
		}

		/// <summary>
		/// Unhooks the store and symbol handlers, so store changes after detaching no longer reach
		/// the target.
		/// </summary>
		private void OnDetached()
		{
			breakpointStore.BreakpointAdded -= BreakpointStore_BreakpointAdded;
			breakpointStore.BreakpointRemoved -= BreakpointStore_BreakpointRemoved;

			dbgProcess.ModuleSymbolsUpdated -= DbgProcess_ModuleSymbolsLoaded;

			State = TargetState.Detached;
		}

		/// <summary>
		/// Finds the source line at the frame's next IL position and creates a breakpoint there.
		/// When the frame is unmanaged, has no source or has no next position, it tries the caller
		/// frame instead, and it returns null at the top of the stack. A line that already has a
		/// breakpoint gets no second one.
		/// </summary>
		private MDbgBreakpoint SetStepTempBreakpoint(MDbgFrame f)
		{
			MDbgSourcePosition sp = null;
			if (f.IsManaged && f.SourcePosition != null)
			{
				f.CorFrame.GetIP(out uint currentIl, out CorDebugMappingResult mapping);

				var nextIp = f.Function.GetNextIp(currentIl);

				if (nextIp != null)
				{
					sp = f.Function.GetSourcePositionFromIP(nextIp.Value);
				}
			}

			if (sp == null)
			{
				if (f.NextUp != null)
				{
					return SetStepTempBreakpoint(f.NextUp);
				}

				return null;
			}

			if (GetBreakpoints(sp.Path, sp.Line).Any())
			{
				return null;
			}

			return dbgProcess.Breakpoints.CreateBreakpoint(sp.Path, sp.Line);
		}

		MDbgBreakpoint tempBreakpoint;

		public Task StepOverAsync()
		{
			return DoStepAction(() => dbgProcess.StepOver(false), "StepOver", GetActiveFrame);
		}

		public Task StepIntoAsync()
		{
			return DoStepAction(() => dbgProcess.StepInto(false), "StepInto", GetActiveFrame);
		}

		public Task StepOutAsync()
		{
			// StepOut places its step breakpoint from the caller's frame.
			return DoStepAction(() => dbgProcess.StepOut(), "StepOut", () => GetActiveFrame()?.NextUp);
		}

		private MDbgFrame GetActiveFrame()
		{
			if (!dbgProcess.Threads.HaveActive)
			{
				return null;
			}

			if (!dbgProcess.Threads.Active.HaveCurrentFrame)
			{
				return null;
			}

			return dbgProcess.Threads.Active.CurrentFrame;
		}

		/// <summary>
		/// Deletes the previous step breakpoint and sets a new one at the frame from frameGetter
		/// before running the step. If frameGetter throws or returns null, the step simply runs
		/// without a step breakpoint.
		/// </summary>
		private Task DoStepAction(Func<WaitHandle> action, string description, Func<MDbgFrame> frameGetter)
		{
			return Do(() =>
			{
				MDbgFrame activeFrame = null;

				try
				{
					activeFrame = frameGetter.Invoke();
				}
				catch { }

				tempBreakpoint?.Delete();
				if (activeFrame != null)
				{
					tempBreakpoint = SetStepTempBreakpoint(activeFrame);
				}

				return action.Invoke();
			}, description);
		}

		public Task Resume()
		{
			return Do(() => dbgProcess.Go(), "Resume");
		}

		/// <summary>
		/// While the target runs, it is stopped on the secondary runner, the breakpoint is removed
		/// on the primary runner, and Resume is called. Any State changes made while noEvents is
		/// set raise no StateChanged, and finally clears it even if a step throws.
		/// </summary>
		public async Task RemoveBreakpointAsync(string path, int lineNumber)
		{
			if (State == TargetState.Running)
			{
				try
				{
					noEvents = true;
					await secondaryRunner.Enque(() => dbgProcess.AsyncStop().WaitOne(), "Stop (to remove breakpoint)");
					await runner.Enque(() => DoRemoveBreakpoint(path, lineNumber), "Remove breakpoint");
					Resume();
				}
				finally
				{
					noEvents = false;
				}
			}
			else
			{
				await runner.Enque(() => DoRemoveBreakpoint(path, lineNumber), "Remove breakpoint");
			}
		}

		private void DoRemoveBreakpoint(string path, int lineNumber)
		{
			GetBreakpoints(path, lineNumber)
				.ForEach(b => b.Delete());
		}

		/// <summary>
		/// Matches only line breakpoints with exactly this path string and line number.
		/// </summary>
		private IEnumerable<MDbgBreakpoint> GetBreakpoints(string path, int lineNumber)
		{
			return dbgProcess.Breakpoints
				.OfType<MDbgBreakpoint>()
				.Where(b => b.Location is BreakpointLineNumberLocation loc &&
					loc.FileName == path &&
					loc.LineNumber == lineNumber);
		}

		/// <summary>
		/// Uses the same stop, edit and resume sequence as RemoveBreakpointAsync, but returns the
		/// location the debugger actually used.
		/// </summary>
		public async Task<Breakpoint> SetBreakpointAsync(string path, int lineNumber)
		{
			Breakpoint actualBreakpoint;
			if (State == TargetState.Running)
			{
				try
				{
					noEvents = true;
					await secondaryRunner.Enque(() => dbgProcess.AsyncStop().WaitOne(), "Stop (to put breakpoint)");
					actualBreakpoint = await runner.Eval(() => DoAddBreakpoint(path, lineNumber), "Set breakpoint");
					Resume();
				}
				finally
				{
					noEvents = false;
				}
			}
			else
			{
				actualBreakpoint = await runner.Eval(() => DoAddBreakpoint(path, lineNumber), "Set breakpoint");
			}
			return actualBreakpoint;
		}

		private Breakpoint DoAddBreakpoint(string path, int lineNumber)
		{
			// Remove previously existing breakpoints before setting a new one, because it causes issues (e.g. if you specify multiple breakpoints at the same line)
			DoRemoveBreakpoint(path, lineNumber);
			// Create a new breakpoint
			var actualBp = dbgProcess.Breakpoints.CreateBreakpoint(path, lineNumber).Location as BreakpointLineNumberLocation;
			// Returned actual breakpoint may differ, e.g. if an empty line was specified - so the breakpoint is moved to the next line after it that has some code at it
			return new Breakpoint(actualBp.FileName, actualBp.LineNumber);
		}

		public Task BreakAsync()
		{
			return secondaryRunner.Enque(() =>
			{
				dbgProcess.AsyncStop().WaitOne();
				OnPaused();
			}, "Break");
		}

		/// <summary>
		/// Kills the target and waits for it, then unhooks the handlers.
		/// </summary>
		public Task Terminate()
		{
			return secondaryRunner.Enque(() =>
			{
				dbgProcess.Kill().WaitOne();
				OnDetached();
			}, "Terminate");
		}

		/// <summary>
		/// Does nothing when already detached. Breakpoints are deleted before detaching. Any
		/// failure is logged and rethrown, and OnDetached runs in finally either way.
		/// </summary>
		public async Task DetachAsync()
		{
			if (state == TargetState.Detached)
			{
				return;
			}
			try
			{
				await secondaryRunner.Enque(() =>
				{
					runner.Stop(true);
					dbgProcess.Breakpoints.OfType<MDbgBreakpoint>().ForEach(b => b.Delete());
					dbgProcess.AsyncStop();
					dbgProcess.Detach().WaitOne();
				}, "Detach");
			}
			catch (Exception ex)
			{
				logger.Error(ex, "Error while detaching debugger!");
				throw;
			}
			finally
			{
				OnDetached();
			}
		}

		static NLog.ILogger logger = NLog.LogManager.GetLogger("DebuggerEngine");

		/// <summary>
		/// Refuses to read while the target is Running; otherwise evaluates the function on the
		/// primary runner.
		/// </summary>
		private async Task<T> Read<T>(Func<T> func, string description)
		{
			if (State == TargetState.Running)
			{
				throw new InvalidOperationException($"Target app must be paused in order to read. Current state = {State}, Action description = {description}.");
			}

			return await runner.Eval(func, description);
		}

		/// <summary>
		/// Throws while Running and reports Running before the job is queued. The job then waits on
		/// the action's handle and maps the resulting stop reason to the next state.
		/// </summary>
		private async Task Do(Func<WaitHandle> action, string description, Action onCompletedAction = null)
		{
			if (State == TargetState.Running)
			{
				throw new InvalidOperationException($"Target app must be paused in order to perform the debug action. Current state = {State}, Action description = {description}.");
			}

			OnRunning();

			await runner.Enque(() =>
			{
				try
				{
					action.Invoke().WaitOne();
					onCompletedAction?.Invoke();
				}
				finally
				{
					// An exit or a missing stop reason means the process is gone. EvalComplete
					// changes no state here, and every other reason counts as a pause.
					switch (dbgProcess.StopReason)
					{
						case ProcessExitedStopReason _:
						case null:
							{
								OnDetached();
								break;
							}
						case EvalCompleteStopReason _:
							break;
						default:
							OnPaused();
							break;
					}
				}
			}, description);
		}

		private int ToCharIndex(string text, int line, int column)
		{
			var lines = Regex.Matches(text, "^.*", RegexOptions.Multiline);
			var lineInfo = lines[line - 1];
			return lineInfo.Index + column - 1;
		}
	}
}
