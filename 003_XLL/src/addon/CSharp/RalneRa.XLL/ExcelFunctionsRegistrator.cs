/*
 * Registers delegates as Excel worksheet functions through Excel-DNA, re-registers removed
 * functions against a hidden placeholder, and drives IntelliSense setup and recalculation. Except
 * for a first registration before IntelliSense exists, every action is queued on the sync runner
 * with no success callback. The shared initialized flag is set only by the first queued
 * RefreshIntellisense action. It decides whether registration runs directly or is queued, whether
 * IntelliSense is installed or refreshed, and whether Dispose queues an uninstall. The expected
 * order is to register functions, then call RefreshIntellisense.
 */
using ExcelDna.Integration;
using ExcelDna.IntelliSense;
using RalneRa.Apps.Contract;
using RalneRa.XLL.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;

namespace RalneRa.XLL {
    /// <summary>
    /// Pairs one delegate with its function attribute and argument attributes; DoRegisterFunctions
    /// splits a batch of these into three index-aligned lists.
    /// </summary>
    class ExcelFunctionRegistration {
        public ExcelFunctionRegistration(
            Delegate @delegate, 
            ExcelFunctionAttribute att, 
            IEnumerable<ExcelArgumentAttribute> arguments) {

            this.Delegate = @delegate;
            this.Attribute = att;
            this.Arguments = arguments;
        }

        public Delegate Delegate { get; }
        public ExcelFunctionAttribute Attribute { get; }
        public IEnumerable<ExcelArgumentAttribute> Arguments { get; }
    }

    sealed class ExcelFunctionsRegistrator: IDisposable {
        private readonly IRalneRaLogger logger;
        /// <summary>
        /// Reflected handle on the placeholder method, reused as the target for every name passed
        /// to UnregisterFunctions.
        /// </summary>
        private readonly MethodInfo removedFunctionMethodInfo;
        private readonly ISyncRunner syncRunner;
        /// <summary>
        /// Remains false until the first queued RefreshIntellisense action has run.
        /// </summary>
        private bool initialized;

        /// <summary>
        /// Returns ExcelErrorName, so a cell still calling a function that was removed shows
        /// #NAME?.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        // ReSharper disable once UnusedMember.Local
        static object placeholderForRemovedFunctions(){
            // called only if user run a function from Functions created in a previous session
            return ExcelError.ExcelErrorName; 
        }


        public ExcelFunctionsRegistrator(
            ISyncRunner syncRunner,
            BackgroundLogManager logManager) {

            this.logger = logManager.GetLogger(nameof(ExcelFunctionsRegistrator));
            // Both Static and NonPublic flags are needed because the placeholder is a private
            // static method.
            this.removedFunctionMethodInfo = this.GetType().GetMethod(nameof(placeholderForRemovedFunctions), BindingFlags.Static | BindingFlags.NonPublic);
            this.syncRunner = syncRunner;

        }

        public void RegisterFunctions(IEnumerable<ExcelFunctionRegistration> functions){
            // Until IntelliSense has been installed, registration runs at once on the calling
            // thread; after that it goes through the runner queue.
            if (!this.initialized)
                this.DoRegisterFunctions(functions);
            else
                this.syncRunner.Enqueue(() => this.DoRegisterFunctions(functions), successCallBack: false);
        }


        private void DoRegisterFunctions(IEnumerable<ExcelFunctionRegistration> functions) {

            // The three lists stay aligned by position: entry i of each describes the same
            // function.
            var delegates = functions.Select(f => f.Delegate).ToList();
            var atts = functions.Select(f => f.Attribute).ToList<object>();
            var argAtts = functions.Select(f => f.Arguments.OfType<object>().ToList()).ToList();
            this.logger.Trace("Unregistering functions: "+ string.Join(", ", functions.Select(f => f.Attribute.Name)));

            ExcelIntegration.RegisterDelegates(
                delegates,
                atts,
                argAtts
            );
        }

        public void UnregisterFunctions(IEnumerable<string> functionNames) {
            // Copying to an array fixes the set of names before the lambda runs later on the
            // runner's thread.
            functionNames = functionNames.ToArray();
            this.syncRunner.Enqueue(() => {

                this.logger.Trace("Unregistering functions: " + string.Join(", ", functionNames));

                // Each name is registered again, bound to the placeholder and hidden; for names A
                // and B this passes the same MethodInfo twice, two attributes named A and B, and
                // two empty parameter lists.
                ExcelIntegration.RegisterMethods(
                    methods: functionNames.Select(x => removedFunctionMethodInfo).ToList(),
                    functionAttributes: functionNames.Select(x => new ExcelFunctionAttribute() { Name = x, IsHidden = true }).ToList<object>(),
                    parameterAttributes: functionNames.Select(x => new List<object>()).ToList());

            }, successCallBack: false);

        }

        public void RefreshIntellisense(){
            this.syncRunner.Enqueue(() => {
                this.logger.Trace("Refreshing intelli-sense");
                // The first call installs the IntelliSense server and sets the flag; every later
                // call only refreshes it.
                if (!this.initialized) {
                    IntelliSenseServer.Install();
                    this.initialized = true;
                }
                else {
                    IntelliSenseServer.Refresh();
                }
            }, successCallBack: false);
        }

        public void Recalculate() {
            this.syncRunner.Enqueue(() => {
                this.logger.Trace("Recalculating functions");
                // The application object is used through dynamic, so Calculate is resolved at run
                // time.
                dynamic app = ExcelDnaUtil.Application;
                app.Calculate();
            }, successCallBack: false);
        }

        public void Dispose() {
            int currentId = Thread.CurrentThread.ManagedThreadId;
            try {
                // Uninstall is queued only if a RefreshIntellisense action has already installed
                // the server.
                if (this.initialized) {
                    this.syncRunner.Enqueue(() => {
                        IntelliSenseServer.Uninstall();
                    }, successCallBack: false);
                }
            }
            catch {
                // The DNA Unloading has progressed such that we cannot wait for the execution to complete on the right thread
                // But usually it's enough to just kill the main thread - everything else is done by then
            }
        }
    }
}
