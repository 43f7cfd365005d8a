/*
 * Wraps the NuGet client libraries around a private config file under the user's application data
 * folder, so that one class can register feeds, search, list versions, build, push and install
 * packages. Every operation reloads settings from that file through GetSettings and picks
 * repositories through GetRepositories. GetRepositories keeps only enabled sources whose feed
 * type, kept in a separate metadata store, matches the requested flags. Installing walks the
 * dependency graph recursively, resolves it, extracts what is missing into the global packages
 * folder, and hands the resulting file lists to an IPackageContainer. The framework that the
 * running assembly targets decides both the lib folder used when packing and the nearest lib items
 * picked when installing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using System.Threading;
using NuGet.Frameworks;
using NuGet.Versioning;
using NuGet.Configuration;
using NuGet.Common;
using NuGet.Protocol.Core.Types;
using NuGet.Packaging.Signing;
using NuGet.Packaging;
using NugetPackage = NuGet.Packaging.PackageReaderBase;
using NuGet.Packaging.Core;
using NuGet.Resolver;
using NuGet.Protocol;
using System.Net;
using RalneRa.NuGet.Pack;
using RalneRa.Tools;

namespace RalneRa.NuGet
{
    public class PackageHandler
    {
        /// <summary>
        /// Holds the target framework read from this assembly's TargetFrameworkAttribute; it is
        /// computed only on first use of Framework.
        /// </summary>
        private readonly Lazy<NuGetFramework> frameworkLazy;
        static PackageHandler()
        {
            // The |= adds TLS 1.2 to whatever protocols are already enabled, without removing any.
            // Being in the static constructor, it runs once per process before the first
            // PackageHandler is used.
            ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12;
        }

        private NuGetFramework Framework => frameworkLazy.Value;
        private readonly NLogger nLogger;
        private readonly string settingsFilePath;
        /// <summary>
        /// Keeps a feed type per source name next to the NuGet config. It is read in
        /// GetRepositories(settings, feedType) and GetRegisteredSources, and written in
        /// UpdatePackageSources.
        /// </summary>
        private readonly NugetSourceMetadataStore nugetSourceMetadataStore;

        // Timeout is in seconds
        private readonly int timeout = 180;

        public PackageHandler()
        {
            nLogger = new NLogger();
            settingsFilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "RalneRa2\\nuget.config");
            nugetSourceMetadataStore = new NugetSourceMetadataStore(settingsFilePath);
            // Writes a default config from the NugetConfig template the first time, so later
            // LoadSpecificSettings calls have a file to read.
            if (!File.Exists(settingsFilePath))
            {
                File.WriteAllText(settingsFilePath, new NugetConfig().TransformText());
            }
            frameworkLazy = new Lazy<NuGetFramework>(() =>
            {
                // Single throws if the assembly carries no TargetFrameworkAttribute or more than
                // one, and because of the Lazy that error surfaces at the first use of Framework.
                return Assembly.GetExecutingAssembly().GetCustomAttributes(true)
                    .OfType<System.Runtime.Versioning.TargetFrameworkAttribute>()
                    .Select(tf => NuGetFramework.ParseFrameworkName(tf.FrameworkName, new DefaultFrameworkNameProvider()))
                    .Single();
            });
        }

        public void AddPackageSource(string name, string folderPath)
        {
            // Credentials are left null, so AddPackageSource adds a file source without
            // credentials, or an unauthenticated remote source.
            this.AddPackageSource(name, folderPath, null, null);
        }

        public void UpdatePackageSources(IEnumerable<NugetFeed> updatedSourcesList)
        {
            var provider = new PackageSourceProvider(GetSettings());
            // Writes the given list of sources with their credentials first, so that the enable
            // and disable calls below find each feed by name. A feed without a username is saved
            // with null credentials.
            provider.SavePackageSources(updatedSourcesList.Select(s => new PackageSource(s.Source, s.Name)
            {
                Credentials = GetCredentials(s)
            }));
            foreach (var feed in updatedSourcesList)
            {
                if (feed.IsEnabled)
                {
                    provider.EnablePackageSource(feed.Name);
                }
                else
                {
                    provider.DisablePackageSource(feed.Name);
                }
                // The feed type is stored separately because NuGet's PackageSource has no such
                // field; GetRepositories later filters on it.
                nugetSourceMetadataStore.SetFeedType(feed.Name, feed.FeedType);
            }
        }

        private static PackageSourceCredential GetCredentials(NugetFeed s)
        {
            if (string.IsNullOrEmpty(s.Username))
            {
                return null;
            }
            // Passing false for storePasswordInClearText keeps the password in NuGet's encrypted
            // form. AddPackageSource passes true instead.
            return PackageSourceCredential.FromUserInput(s.Name, s.Username, s.Password, false, null);
        }

        private void AddPackageSource(string name, string sourceUri, string username = null, string password = null, bool isDefaultPushSource = false)
        {
            if (!PathValidator.IsValidSource(sourceUri))
            {
                throw new ApplicationException("InvalidSource");
            }
            var sourceUriObj = UriUtility.CreateSourceUri(sourceUri, UriKind.Absolute);
            const bool StorePasswordInClearText = true;
            bool noUserName = string.IsNullOrEmpty(username);
            bool noPassword = string.IsNullOrEmpty(password);

            var settings = GetSettings();
            var provider = new PackageSourceProvider(settings);

            // Check if the source is already present
            var sourceByName = provider.GetPackageSourceByName(name);
            // An existing source with the same name, or with the same source string below, makes
            // the call return silently; nothing is updated.
            if (sourceByName != null)
            {
                return;
            }
            var sourceBySource = provider.GetPackageSourceBySource(sourceUri);
            if (sourceBySource != null)
            {
                return;
            }

            var packageSource = new PackageSource(sourceUri, name);

            // For a local path the folder is created if needed, and any username or password is
            // ignored.
            if (sourceUriObj.IsFile)
            {
                if (!Directory.Exists(sourceUri))
                {
                    Directory.CreateDirectory(sourceUri);
                }
                provider.AddPackageSource(packageSource);
            }
            else
            {
                // Exactly one of username and password was supplied. For example, a username with
                // an empty password makes this true, and the source is not added at all.
                if (noUserName != noPassword)
                {
                    // one of the credentials is missing so don't do anything
                    return;
                }

                if (!string.IsNullOrEmpty(username))
                {
                    var credential = PackageSourceCredential.FromUserInput(name, username, password, StorePasswordInClearText, null);
                    packageSource.Credentials = credential;
                }

                provider.AddPackageSource(packageSource);

            }

            // Only reached when the source was actually added; the early returns skip it. The
            // public overload always leaves this false.
            if (isDefaultPushSource)
            {
                SettingsUtility.SetConfigValue(settings, ConfigurationConstants.DefaultPushSource, sourceUri, encrypt: false);
            }
        }

        public async Task<IEnumerable<RalneRa.NuGet.Pack.Package>> SearchPackagesAsync(string searchText, CancellationToken cancellationToken, int pageSize = 50, HashSet<string> sourceNames = null, FeedTypes feedType = FeedTypes.PackagesAndExtensions, bool includePrerelease = false)
        {


            // Restricts the search to the running framework, for example the short folder name
            // "net48" for .NET Framework 4.8.
            var filter = new SearchFilter(includePrerelease)
            {
                SupportedFrameworks = new[] { Framework.GetShortFolderName() }
            };

            var allRepos = GetRepositories(GetSettings(), feedType);

            // A null or empty sourceNames searches every enabled repository of the requested feed
            // type.
            if (sourceNames?.Any() == true)
            {
                allRepos = allRepos.Where(r => sourceNames.Contains(r.PackageSource.Name));
            }

            var packages = new List<RalneRa.NuGet.Pack.Package>();

            foreach (var currentRepository in allRepos)
            {
                // The source URI is attached to each result, so callers can tell which feed a
                // package came from.
                var repoName = currentRepository.PackageSource.SourceUri.ToString();
                try
                {
                    var searchResource = await currentRepository.GetResourceAsync<PackageSearchResource>(cancellationToken);
                    if (searchResource != null)
                    {
                        var results = (await searchResource.SearchAsync(searchText, filter, 0, pageSize, nLogger, cancellationToken))
                            .Select(res => new RalneRa.NuGet.Pack.Package(res, repoName));
                        packages.AddRange(results);
                    }
                }
                catch (Exception e)
                {
                    // Any failure in one repository, cancellation included, is swallowed so the
                    // loop goes on to the next repository; only non-cancellation errors are
                    // logged. The result may therefore be partial, or empty.
                    if (!(e is OperationCanceledException))
                    {
                        nLogger.LogError(e.Message);
                    }
                }
            }
            return packages;
        }

        public async Task<IEnumerable<NuGetVersion>> GetPackageVersions(PackageId packageId, bool includePrerelease, CancellationToken cancellationToken)
        {
            // VersionComparer.Default removes versions that several repositories report twice,
            // such as 1.0 and 1.0.0, which count as one.
            var versions = new HashSet<NuGetVersion>(VersionComparer.Default);
            var settings = GetSettings();
            var allRepos = GetRepositories(settings, FeedTypes.PackagesAndExtensions);

            using (var cacheContext = new SourceCacheContext().WithRefreshCacheTrue())
            {
                foreach (SourceRepository repo in allRepos)
                {
                    // No try/catch here, so an error from any single repository fails the whole
                    // call, unlike SearchPackagesAsync.
                    var vers = await (await repo.GetResourceAsync<FindPackageByIdResource>()).GetAllVersionsAsync(packageId.Name, cacheContext, nLogger, cancellationToken);
                    if (includePrerelease)
                    {
                        versions.AddRange(vers);
                    }
                    else
                    {
                        versions.AddRange(vers.Where(pv => !pv.IsPrerelease));
                    }
                } 
            }
            // Highest version first; for example {1.0.0, 2.1.0, 1.5.0} comes out as 2.1.0, 1.5.0,
            // 1.0.0.
            return versions.OrderByDescending(v => v);
        }

        public string CreatePackage(PackageId PackageId, string description, string summary, IEnumerable<string> authors, IEnumerable<string> tags, Uri iconUrl, Uri projectUrl, string assemblyPath, IEnumerable<PackageId> dependencies, IEnumerable<string> libFiles, IEnumerable<PackageFileInfo> contentFiles)
        {
            // NuGetVersion.Parse throws on a version string that is not valid, before any file is
            // written.
            var packageIdentity = new PackageIdentity(PackageId.Name, NuGetVersion.Parse(PackageId.Version));
            var packageBuilder = new PackageBuilder
            {
                Repository = new RepositoryMetadata(),
                Id = packageIdentity.Id,
                Title = packageIdentity.Id,
                Version = packageIdentity.Version,
                Description = description,
                Summary = summary,
                IconUrl = iconUrl,
                ProjectUrl = projectUrl
            };
            authors.ToList().ForEach(a => packageBuilder.Authors.Add(a));
            tags.ToList().ForEach(a => packageBuilder.Tags.Add(a));

            string assemblyFileName = Path.GetFileName(assemblyPath);
            string assemblyDir = Path.GetDirectoryName(assemblyPath);
            // The main assembly goes into lib/<short framework>/, for example
            // "lib/net48/MyLib.dll", so installs resolve it for the same framework this code runs
            // on.
            packageBuilder.AddFiles(assemblyDir, assemblyFileName, "lib/" + Framework.GetShortFolderName() + "/" + assemblyFileName);

            libFiles.ForEach(cf =>
            {
                var libFileName = Path.GetFileName(cf);
                packageBuilder.AddFiles(Path.GetDirectoryName(cf), libFileName, "lib/" + Framework.GetShortFolderName() + "/" + libFileName);
            });

            contentFiles.ForEach(cf =>
            {
                // The source path is expanded before being split, and the file lands at content/
                // followed by the caller's relative destination path.
                packageBuilder.AddFiles(Path.GetDirectoryName(cf.SourceAbsolutePathExpanded()), Path.GetFileName(cf.SourceAbsolutePathExpanded()), "content/" + cf.DestinationRelativePath);
            });

            // All dependencies go into one group for the running framework. Each version string is
            // parsed as a range, so "1.2.0" means 1.2.0 or higher.
            packageBuilder.DependencyGroups.Add(new PackageDependencyGroup(Framework, dependencies.Select(d => new PackageDependency(d.Name, VersionRange.Parse(d.Version)))));

            var tempFolder = FolderAccessor.NewTemp();
            // The normalized version makes the name stable; for example id "Foo" with version
            // "1.0" gives "Foo.1.0.0.nupkg".
            var pkgfilename = $"{packageIdentity.Id}.{packageIdentity.Version.ToNormalizedString()}{NuGetConstants.PackageExtension}";
            var outputNuGetPackagePath = tempFolder.ChildPath(pkgfilename);



            using (var fileStream = new FileStream(outputNuGetPackagePath, FileMode.Create, FileAccess.Write))
            {
                packageBuilder.Save(fileStream);
            }

            var hashProvider = new CryptoHashProvider("SHA512");
            // This is the same file name as pkgfilename, so the hash below is computed over the
            // package just saved.
            var packagePath = tempFolder.ChildPath($"{packageIdentity.Id}.{packageIdentity.Version.ToNormalizedString()}{NuGetConstants.PackageExtension}");
            var hashFilePath = tempFolder.ChildPath($"{packageIdentity.Id}.{packageIdentity.Version.ToNormalizedString()}{PackagingCoreConstants.HashFileExtension}");
            using (var stream = new FileStream(packagePath, FileMode.Open, FileAccess.Read))
            {
                byte[] serverHashBytes = hashProvider.CalculateHash(stream);
                // The Base64 SHA512 of the package is written next to it under the same id and
                // version with NuGet's hash file extension.
                File.WriteAllText(hashFilePath, Convert.ToBase64String(serverHashBytes));
            }

            var nuspecManifest = new Manifest(new ManifestMetadata(packageBuilder), null);
            // The nuspec file name uses the lower-cased id, while the package and hash file names
            // keep the id's original casing.
            var nuspecPath = packageIdentity.Id.ToLowerInvariant() + PackagingCoreConstants.NuspecExtension;
            using (var fileStream = new FileStream(tempFolder.ChildPath(nuspecPath), FileMode.Create))
            {
                nuspecManifest.Save(fileStream);
            }

            // Returns only the package path; the hash and nuspec files stay beside it in the same
            // temporary folder.
            return outputNuGetPackagePath;
        }

        public async Task<bool> PublishPackageAsync(string packagePath, string sourceName = null)
        {
            bool result = true;
            var settings = GetSettings();
            var allRepos = GetRepositories(settings, FeedTypes.PackagesAndExtensions);
            // With no source name, the configured default push source is matched against each
            // repository's Source string. If nothing matches, sourceName stays empty and the
            // lookup below throws.
            if (string.IsNullOrEmpty(sourceName))
            {
                var pushSource = SettingsUtility.GetDefaultPushSource(settings);
                var matchingRepo = allRepos.FirstOrDefault(r => r.PackageSource.Source == pushSource);
                if (matchingRepo != null)
                {
                    sourceName = matchingRepo.PackageSource.Name;
                }
            }

            var repository = allRepos.FirstOrDefault(r => r.PackageSource.Name == sourceName);

            if (repository == null)
            {
                throw new ApplicationException("Source not found");
            }
            var packageUpdateResource = await repository.GetResourceAsync<PackageUpdateResource>();
            packageUpdateResource.Settings = settings;
            // The timeout of 180 seconds is passed to Push. The key callback returns null for file
            // sources and a fixed string for any other source.
            await packageUpdateResource.Push(packagePath, null, timeout, false, endPoint =>
            {
                if (repository.PackageSource.SourceUri.IsFile)
                {
                    return null;
                }
                else
                {
                    return "pass";
                }
            }, null, false, false, null, nLogger).ContinueWith(task =>
            {
                // A failed push is logged here and rethrown from the continuation, and the await
                // raises it to the caller. A cancelled push is turned into a TimeoutException, so
                // a normal return yields true.
                result = !task.IsFaulted;

                if (task.Exception != null)
                {
                    nLogger.LogError("Error while publishing package! -> " + task.Exception.Message);

                    if (task.Exception.InnerExceptions != null)
                    {
                        nLogger.LogDebug("Inner exceptions: ");

                        foreach (var exception in task.Exception.InnerExceptions)
                        {
                            nLogger.LogDebug(exception.Message);
                        }
                    }

                    throw task.Exception;
                }
                else if (task.IsCanceled)
                {
                    nLogger.LogInformation("Publishing cancelled!");

                    throw new TimeoutException("Publishing cancelled! The publish request timeout period has expired!");
                }
            });
            return result;
        }

        public async Task InstallPackageAsync(PackageId packageId, IPackageContainer destination, CancellationToken token)
        {
            var settings = GetSettings();
            var packageIdentity = new PackageIdentity(packageId.Name, NuGetVersion.Parse(packageId.Version));

            // Paths resolve inside the global packages folder read from the settings, using
            // side-by-side id/version folders.
            var packagePathResolver = new PackagePathResolver(SettingsUtility.GetGlobalPackagesFolder(settings), true);
            var frameworkReducer = new FrameworkReducer();
            var repositories = GetRepositories(settings, FeedTypes.PackagesAndExtensions);

            var clientPolicyContext = ClientPolicyContext.GetClientPolicy(settings, nLogger);

            using (var cacheContext = new SourceCacheContext().WithRefreshCacheTrue())
            {
                var availablePackages = new HashSet<SourcePackageDependencyInfo>(PackageIdentityComparer.Default);
                // Fills availablePackages with the requested package and its transitive
                // dependencies; the resolver below can only choose from this set.
                await GetPackageDependencies(packageIdentity, Framework, cacheContext, nLogger, repositories, availablePackages, token);

                // Lowest dependency behavior picks the smallest version that satisfies each range,
                // and the requested id is the only target.
                var resolverContext = new PackageResolverContext(
                    DependencyBehavior.Lowest,
                    new[] { packageId.Name },
                    Enumerable.Empty<string>(),
                    Enumerable.Empty<PackageReference>(),
                    Enumerable.Empty<PackageIdentity>(),
                    availablePackages,
                    repositories.Select(s => s.PackageSource),
                    nLogger);

                var resolver = new PackageResolver();
                var packagesToInstall = resolver.Resolve(resolverContext, token)
                    .Select(p => availablePackages.Single(x => PackageIdentityComparer.Default.Equals(x, p)));

                var packageExtractionContext = new PackageExtractionContext(
                    PackageSaveMode.Defaultv3,
                    XmlDocFileSaveMode.None,
                    clientPolicyContext,
                    global::NuGet.Common.NullLogger.Instance);

                // The root package is matched by id without regard to case, and its metadata fills
                // the PackageMetadata passed to the container.
                var rootPackage = packagesToInstall.Single(p => string.Equals(p.Id, packageId.Name, StringComparison.OrdinalIgnoreCase));
                var installedPackageMetadata = await rootPackage.Source.GetResource<PackageMetadataResource>().GetMetadataAsync(rootPackage, cacheContext, nLogger, token);
                var metadata = new RalneRa.NuGet.Pack.PackageMetadata(packageId.Name, packageId.Version, installedPackageMetadata.Description, installedPackageMetadata.Summary, installedPackageMetadata.Authors, installedPackageMetadata.Tags, installedPackageMetadata.IconUrl, installedPackageMetadata.ProjectUrl);
                var components = new List<PackageContentsInfo>();

                foreach (var packageToInstall in packagesToInstall)
                {
                    var installedPath = packagePathResolver.GetInstalledPath(packageToInstall);

                    NugetPackage package;
                    // A package not yet in the global folder is downloaded from its own source and
                    // extracted there. The path is then looked up again so that installedPath
                    // points at the extracted folder.
                    if (installedPath == null)
                    {

                        var downloadResource = await packageToInstall.Source.GetResourceAsync<DownloadResource>(token);
                        var downloadResult = await downloadResource.GetDownloadResourceResultAsync(
                            packageToInstall,
                            new PackageDownloadContext(cacheContext),
                            SettingsUtility.GetGlobalPackagesFolder(settings),
                            global::NuGet.Common.NullLogger.Instance, token);

                        await PackageExtractor.ExtractPackageAsync(
                            downloadResult.PackageSource,
                            downloadResult.PackageStream,
                            packagePathResolver,
                            packageExtractionContext,
                            token);
                        package = downloadResult.PackageReader;
                        installedPath = packagePathResolver.GetInstalledPath(packageToInstall);
                    }
                    else
                    {
                        package = new PackageFolderReader(installedPath);
                    }

                    var libraryItems = package.GetLibItems();
                    // Picks the lib folder whose framework is nearest to the running one;
                    // GetNearest returns null if none is compatible.
                    var nearest = frameworkReducer.GetNearest(Framework, libraryItems.Select(x => x.TargetFramework));
                    // Drops the "lib/<framework>" prefix, so "lib/net48/sub/A.dll" becomes
                    // "sub\A.dll". With no compatible framework, nothing matches and relPaths
                    // stays empty.
                    var relPaths = libraryItems.Where(x => x.TargetFramework.Equals(nearest)).SelectMany(x => x.Items).Select(x => Path.Combine(x.Split('/').Skip(2).ToArray()));
                    // Drops only the leading "content" segment, so "content/img/x.png" becomes
                    // "img\x.png".
                    var contentRelPaths = package.GetContentItems().SelectMany(x => x.Items).Select(x => Path.Combine(x.Split('/').Skip(1).ToArray()));

                    // Packages without lib files for the chosen framework are left out of
                    // components, even when they have content files.
                    if (relPaths.Any())
                    {
                        // Puts the expanded user profile prefix back into %userprofile% form, so
                        // the stored paths keep the environment variable instead of the concrete
                        // profile folder.
                        var installedPathRelative = installedPath.Replace(Environment.ExpandEnvironmentVariables(@"%userprofile%\.nuget\packages\"), @"%userprofile%\.nuget\packages\");
                        var libRoot = Path.Combine(installedPathRelative, "lib", nearest.GetShortFolderName());
                        var contentRoot = Path.Combine(installedPathRelative, "content");
                        components.Add(new PackageContentsInfo(
                            new RalneRa.NuGet.Pack.PackageId(packageToInstall.Id, packageToInstall.Version.ToNormalizedString()),
                            packageToInstall.Source.PackageSource.SourceUri.ToString(),
                            relPaths.Select(f => new PackageFileInfo(Path.Combine(libRoot, f), f)),
                            contentRelPaths.Select(f=> new PackageFileInfo(Path.Combine(contentRoot, f), f))));
                    }
                }

                // One Dependency goes to the destination, holding the root package's metadata and
                // the file lists of every resolved package that had lib files.
                await destination.AddPackageAsync(new Dependency(metadata, components));
            }
        }

        public IEnumerable<NugetFeed> GetRegisteredSources()
        {
            // Lists every configured source, disabled ones included, with the feed type taken from
            // the metadata store.
            return PackageSourceProvider.LoadPackageSources(GetSettings())
                .Select(s => new NugetFeed(s.Name, s.SourceUri.ToString(), s.IsEnabled, s.Credentials?.Username, s.Credentials?.Password, nugetSourceMetadataStore.GetFeedType(s.Name)));
        }

        public IEnumerable<SourceRepository> GetRepositories(ISettings settings)
        {
            var packageSourceProvider = new PackageSourceProvider(settings);
            var sourceRepositoryProvider = new SourceRepositoryProvider(packageSourceProvider, Repository.Provider.GetCoreV3());
            // Only enabled sources, backed by the standard v3 resource providers; the result is
            // copied to a list.
            return sourceRepositoryProvider.GetRepositories().Where(e => e.PackageSource.IsEnabled).ToList();
        }

        public IEnumerable<SourceRepository> GetRepositories(ISettings settings, FeedTypes feedType)
        {
            // A repository is kept when its stored feed type shares at least one flag bit with the
            // requested flags.
            return GetRepositories(settings).Where(e => (feedType & nugetSourceMetadataStore.GetFeedType(e.PackageSource.Name)) != 0);
        }


        private ISettings GetSettings()
        {
            // Reads this one config file on every call, so changes made by other methods are seen
            // immediately.
            return global::NuGet.Configuration.Settings.LoadSpecificSettings(null, settingsFilePath);
        }

        private static async Task GetPackageDependencies(
            PackageIdentity package,
            NuGetFramework framework,
            SourceCacheContext cacheContext,
            global::NuGet.Common.ILogger logger,
            IEnumerable<SourceRepository> repositories,
            ISet<SourcePackageDependencyInfo> availablePackages,
            CancellationToken token)
        {
            // Stops the recursion for an identity already collected, which also ends cycles in the
            // dependency graph.
            if (availablePackages.Contains(package))
                return;

            // Every enabled repository is asked in turn. A source that does not know the package
            // is skipped, while each source that resolves it adds its own entry and recurses into
            // its dependencies.
            foreach (var sourceRepository in repositories)
            {
                var dependencyInfoResource = await sourceRepository.GetResourceAsync<DependencyInfoResource>();
                var dependencyInfo = await dependencyInfoResource.ResolvePackage(
                    package, framework, cacheContext, logger, token);

                if (dependencyInfo == null)
                    continue;
                availablePackages.Add(dependencyInfo);

                foreach (var dependency in dependencyInfo.Dependencies)
                {
                    // Each dependency is followed at the lowest version its range allows; for
                    // example a range of 2.0.0 or higher is looked up as exactly 2.0.0.
                    await GetPackageDependencies(
                        new PackageIdentity(dependency.Id, dependency.VersionRange.MinVersion), framework, cacheContext, logger, repositories, availablePackages, token);
                }
            }
        }
    }
}
