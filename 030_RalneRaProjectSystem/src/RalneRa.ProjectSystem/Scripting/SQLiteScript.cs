using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Antlr4.Runtime;
using Antlr4.Runtime.Tree;
using Torbenex;
using Torbenex.Client;
using RalneRa.Data;
using RalneRa.Engines;
using RalneRa.Lang;
using RalneRa.Lang.SQLite;
using RalneRa.ProjectSystem.ProjectServices;
using RalneRa.ProjectSystem.Scripting.SQLite;
using RalneRa.Tools;
using Unity;

namespace RalneRa.ProjectSystem
{
    public  class SQLiteScript: SQLScriptBase
    {
        public  const string FileExtension = "sqi";
        private readonly ISQLCodeSettings settings;
        private readonly IDataContextService dataContextService;
        private readonly ICredentialsResolutionStrategy credentialsResolutionStrategy;

        /// <summary>
        /// Extra system messages exposed through GptAdditionalSystemMessages, stating that window
        /// functions and CTEs may be used in this dialect.
        /// </summary>
        private readonly string[] additionalSystemMessages = {
            "Allow window functions",
            "Allow CTE"
        };
        protected override IEnumerable<string> GptAdditionalSystemMessages => additionalSystemMessages;

        protected override string SqlDialect => "SQLite";
        public override string ConnectionStringCategory => "SQLite";

        /// <summary>
        /// Customizers applied in insertion order to each engine that CreateSQLEngineAsync builds.
        /// CreateNewInstance hands this same list object to the copy, so a customizer added
        /// afterwards to either script is seen by both.
        /// </summary>
        private List<Func<SQLiteEngine, CancellationToken, Task>> engineCusomizations = new List<Func<SQLiteEngine, CancellationToken, Task>>();


        /// <summary>
        /// Script-level identifier handling uses the shared SqlServerIdentifierService instance,
        /// while the catalog queries below quote names through SQLiteQuoteHelper.
        /// </summary>
        public  override IdentifierService IdentifierService => SqlServerIdentifierService.Instance;

        protected override TablesFilter GetDefaultTableFilter()
        {
            return TablesFilter.AllowAll;
        }

        /// <summary>
        /// The {0} slot is filled when naming a new file; with 3 it yields "SQLite query 3.sqi".
        /// </summary>
        public  static string NameTemplate => "SQLite query {0}.sqi";
        public override string GetFileExtension()
        {
            return FileExtension;
        }

        public override string GetFileNameTemplate()
        {
            return NameTemplate;
        }

        /// <summary>
        /// Falls back to a fixed label while no engine exists yet or the engine has no display
        /// name.
        /// </summary>
        public override string ConnectionName => Engine?.DisplayName ?? "SQLite connection";
        public SQLiteScript(ISQLCodeSettings settings, IProject project, IDataContextService dataContextService, 
            ICredentialsResolutionStrategy credentialsResolutionStrategy, ILicenseManager licenseManager, string path=null) : base(settings, project, dataContextService, licenseManager, path)
        {
            // New scripts target the connection string entry named Memory and ask the engine
            // builder to include hidden columns.
            this.ConnectionStringName = "Memory";
            this.IncludeHiddenColumns = true;
            this.settings = settings;
            this.dataContextService = dataContextService;
            this.credentialsResolutionStrategy = credentialsResolutionStrategy;
        }

        protected override Feature RequiredFeature => Features.SQLiteQuerying;

        /// <summary>
        /// Managed assemblies needed by the script, merged with the base set; Union followed by
        /// ToHashSet drops duplicates.
        /// </summary>
        public override HashSet<string> RequiredReferences => base.RequiredReferences.Union(new[]
        {
            "System.Data.dll",
            "System.Data.SQLite.dll",
        }).ToHashSet();
        /// <summary>
        /// Native interop libraries for both 32-bit and 64-bit processes, merged with the base set.
        /// </summary>
        public override HashSet<string> RequiredNativeReferences => base.RequiredNativeReferences.Union(new []
        {
            "x86\\SQLite.Interop.QS117.dll",
            "x64\\SQLite.Interop.QS117.dll"
        }).ToHashSet();

        /// <summary>
        /// A customizer only affects engines created after it is added; nothing deduplicates, so
        /// adding the same delegate twice runs it twice.
        /// </summary>
        public void AddEngineCustomizer(Func<SQLiteEngine, CancellationToken, Task> customizer)
        {
            engineCusomizations.Add(customizer);
        }

        protected override async Task<IEngine> CreateSQLEngineAsync(CancellationToken cancellationToken)
        {
            // Connection strings come from the project's configuration file; the builder resolves
            // credentials and selects the entry by ConnectionStringName.
            var engine = await new SQLiteEngineBuilder( Project.ConfigFile.GetConfiguration(false).ConnectionStrings, credentialsResolutionStrategy)
                .WithConnectionStringName(ConnectionStringName)
                .WithIncludeHiddenColumns(IncludeHiddenColumns)
                .BuildAsync(cancellationToken);

            // Each customizer is awaited in turn, so one finishes before the next starts; if one
            // throws, the loop stops and no engine is returned.
            foreach (var customizer in engineCusomizations)
            {
                await customizer(engine, cancellationToken);
            }

            return engine;
        }

        protected override SQLScriptBase CreateNewInstance()
        {
            // The fifth argument fills the licenseManager parameter with null, and path keeps its
            // default.
            return new SQLiteScript(settings, Project, dataContextService, credentialsResolutionStrategy, null)
            {
                engineCusomizations = engineCusomizations,
            };
        }

        public override string TopNRowsCommand(string tableName, int rowsToTake)
        {
            // tableName is inserted without quoting; for ("t", 10) this gives "select * from t
            // limit 10".
            return $"select * from {tableName} limit {rowsToTake}";
        }

        protected override IAnalyzer GetAnalyzer(ISQLCodeSettings settings)
        {
            return new SQLiteAnalyzer(settings, "");
        }

        private async Task<IEnumerable<ColumnInfo>> GetColumnsAsync(string tableName, CancellationToken cancellationToken)
        {
            var columnsList = new List<ColumnInfo>();
            foreach (
                var row in await Engine.ExecuteAsync(
                    $"pragma main.table_info({SQLiteQuoteHelper.SQLiteIdentifierService.QuoteIdentifier(tableName)})", cancellationToken))
            {
                columnsList.Add(new ColumnInfo((string)row.Get("name"), (string)row.Get("type")));
            }

            return columnsList;
        }

        /// <summary>
        /// Shared by all instances and keyed by declaring type; only successfully loaded documents
        /// are stored, so a missing or unreadable file is looked up again on every call.
        /// </summary>
        static readonly Dictionary<Type, XDocument> docsCache = new Dictionary<Type, XDocument>();

        protected override async Task<ITabular> ExecuteAsync(string query, CancellationToken cancellationToken)
        {
            var result = await base.ExecuteAsync(query, cancellationToken);
            // Pending changes are persisted only after the base query succeeds; if that call
            // throws, nothing is saved.
            await Context.SaveChangesAsync(cancellationToken);
            return result;
        }

        private XDocument GetXmlDocs(Type t)
        {
            XDocument doc = null;

            if (docsCache.ContainsKey(t))
            {
                doc = docsCache[t];
            }
            else
            {
                // The documentation file is looked for beside the assembly, with the same name and
                // an .xml extension, so Foo.dll maps to Foo.xml.
                string xmlDocsPath = System.IO.Path.ChangeExtension(new Uri(t.Assembly.CodeBase).LocalPath, "xml");
                if (File.Exists(xmlDocsPath))
                {
                    try
                    {
                        // Load failures are swallowed, so the method returns null and the type
                        // stays uncached.
                        docsCache[t] = doc = XDocument.Load(xmlDocsPath);
                    }
                    catch
                    {
                        // ignored
                    }
                }
            }

            return doc;
        }

        protected override async Task<IEnumerable<CatalogItemBase>> LoadCatalogAsync(CancellationToken cancellationToken)
        {
            var tablesList = new List<TableInfo>();
            var viewsList = new List<ViewInfo>();
            // Starts from the custom tabular functions; rootless tables found below are appended
            // to this list.
            var tabularFunctions = FuncCatalogHelper.GetCustomTabularFunctions().ToList();


            // sqlite_master lists tables, views, indexes and triggers; only rows of type table or
            // view are used here.
            var objects = await Engine.ExecuteAsync("SELECT * from sqlite_master", cancellationToken);
            foreach (var obj in objects)
            {
                var objName = (string)obj.Get("name");
                
                if ((string)obj.Get("type") == "table")
                {
                    // A rootpage of 0 marks a table without its own storage, such as a virtual
                    // table, so it is treated as a table function.
                    if (Convert.ToInt64(obj.Get("rootpage")) != 0)
                    {
                        long? rowCount = null;
                        try
                        {
                            // MAX(_ROWID_) only approximates the count: gaps left by deletes make
                            // it too high, and tables without a rowid fail, which leaves the count
                            // null.
                            objects = await Engine.ExecuteAsync(
                                "select MAX(_ROWID_) as rowcount from " + SQLiteQuoteHelper.SQLiteIdentifierService.QuoteIdentifier(objName),
                                cancellationToken);

                            rowCount = Convert.ToInt64(objects.ElementAt(0).Get("rowcount"));
                        }
                        catch
                        {
                            //we are just trying to get approximate count
                        }

                        tablesList.Add(new TableInfo("main", objName, rowCount, (await GetColumnsAsync(objName, cancellationToken)).ToArray()));
                    }
                    else
                    {
                        //table function-like
                        var allColumns = (await GetColumnsAsync(objName, cancellationToken)).ToArray();
                        // Hidden columns of a rootless table become the function's parameters, and
                        // the visible ones become its result columns.
                        var columns = allColumns.Where(c =>  !c.IsHidden).ToArray();
                        var cArguments = allColumns.Where(c => c.IsHidden).Select(c => new ParameterInfo(c.Name, c.TypeName)).ToArray();
                        tabularFunctions.Add(new FunctionTabular(string.Empty, objName, cArguments, columns));
                    }

                }
                else if ((string) obj.Get("type") == "view")
                {
                    viewsList.Add(new ViewInfo(string.Empty, objName, (await GetColumnsAsync(objName, cancellationToken)).ToArray()));
                }
            }

            // Union merges all catalog sources and drops entries equal to ones already present.
            return GetContextItems().Union(tablesList)
                .Union(FuncCatalogHelper.GetCustomFunctionNodes())
                .Union(FuncCatalogHelper.GetCustomTabularFunctions())
                .Union(GetBoundFunctions(GetEngineAs<SQLiteEngine>()))
                .Union(viewsList)
                .Union(tabularFunctions);

        }

        /// <summary>
        /// Methods marked SQLFunc become scalar functions with a single "result" column. Methods
        /// marked SQLFuncTabular become tabular functions whose columns are the public instance
        /// properties of the return type's only generic argument; Single throws unless there is
        /// exactly one. Methods with neither attribute are skipped.
        /// </summary>
        private IEnumerable<FunctionBase> GetBoundFunctions(SQLiteEngine engine)
        {
            foreach (MethodInfo m in engine.BoundFunctions)
            {
                (string category, string description, Dictionary<string, string> parametersDict) =
                    GetDocumentation(m);

                if (m.GetCustomAttribute<SQLFuncAttribute>() != null)
                    yield return new FunctionScalar("", m.Name, m.GetParameters().Select(p => new ParameterInfo(p.Name, p.ParameterType.Name)
                    {
                        Description = (parametersDict?.ContainsKey(p.Name) ?? false) ? parametersDict[p.Name] : null
                    }).ToArray(), new ColumnInfo("result", m.ReturnType.Name) { Description = "Return value."})
                    {
                        Category = category,
                        Description = description
                    };
                else if (m.GetCustomAttribute<SQLFuncTabularAttribute>() != null)
                    yield return new FunctionTabular("", m.Name, m.GetParameters().Select(p => new ParameterInfo(p.Name, p.ParameterType.Name)
                    {
                        Optional = p.IsOptional,
                        Description = (parametersDict?.ContainsKey(p.Name) ?? false) ? parametersDict[p.Name] : null
                    }).ToArray(), 
                    m.ReturnType.GetGenericArguments().Single()
                        .GetProperties(BindingFlags.Instance|BindingFlags.Public)
                        .Select(p => new ColumnInfo(p.Name, p.PropertyType.FromNullable().Name)).ToArray())
                    {
                        Category = category,
                        Description = description
                    };
            }

            (string category, string description, Dictionary<string, string> parametersDict) GetDocumentation(MemberInfo m)
            {
                // The method's own Category attribute wins over the declaring type's; if both are
                // missing, the category is null.
                string category = (m.GetCustomAttribute<CategoryAttribute>() ?? m.DeclaringType.GetCustomAttribute<CategoryAttribute>())?.Category;
                var xmlDocs = GetXmlDocs(m.DeclaringType);
                var par = ((MethodInfo)m).GetParameters();
                // Builds the XML documentation member ID: Sum(int a, int b) on Ns.Funcs gives
                // "M:Ns.Funcs.Sum(System.Int32,System.Int32)", and a method with no parameters
                // ends in "()".
                var docNodeName = $"M:{m.DeclaringType.FullName}.{m.Name}({par.Aggregate("", (a, p) => a+p.ParameterType.FullName+",").TrimEnd(',')})";
                // SingleOrDefault throws if the file holds this member ID twice; no match leaves
                // the description and parameter map null.
                var doc = xmlDocs?.Descendants("member").SingleOrDefault(member => (string) member.Attribute("name") == docNodeName);
                var description = doc?.Element("summary")?.Value.Trim();
                // Maps each param element's name attribute to its trimmed text; a repeated name
                // makes ToDictionary throw.
                var parametersDict = doc?.Elements("param").ToDictionary(p => (string) p.Attribute("name"), p => p.Value.Trim());
                return (category, description, parametersDict);
            }
        }


    }
}
