/*
 * Tests blueprints: snapshots of collections with their layers, packages, categories, media and
 * variables that can be saved to a zip or a folder, loaded back and deployed into another
 * environment. Every call goes through the shared UIDataController manager, so Build first
 * switches it to a fresh environment with ReadEnvironment and then fills it; any later switch in a
 * test changes which environment the Manager property writes to. Build returns a blueprint made
 * from that environment and keeps the Web collection and the Server and Host variables in fields
 * for the assertions. Deployment runs through BlueprintImporter into whichever environment is
 * current.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using BraviDor.Data;
using BraviDor.Data.Threading;
using BraviDor.UI.Data;
using BraviDor.UI.Data.Blueprints;
using Xunit;

namespace BraviDor.Tests.Blueprint
{
	public class BlueprintTests
	{
		/// <summary>
		/// Static and shared: each call acts on the environment last read into the controller, so
		/// the order of ReadEnvironment calls matters.
		/// </summary>
		private static IBraviDorDataManager Manager => UIDataController.Controller.Manager;

		/// <summary>
		/// A folder per test for saved blueprints; tests require it to be empty or to hold exactly
		/// one file.
		/// </summary>
		private readonly string folder = TestStore.NewFolder();
		private Package package;
		private MediaInfo media;
		private UiCollection web;
		private UiVariable server, host;

		/// <summary>
		/// A blueprint of a new environment: collection Web (child of All) with computer localhost and
		/// layer Base of package Editor (category Tools under Apps, media, file setup.ini, action item
		/// Install, global variables Server and Host, linked).
		/// </summary>
		private AMBlueprint Build()
		{
			Manager.ReadEnvironment(TestStore.NewEnvironmentId());
			var tools = new PackageCategory { Name = "Tools", Parent = new PackageCategory { Name = "Apps" } };
			// Parent category and parent collection are stored before their children.
			Manager.AddPackageCategory(tools.Parent);
			Manager.AddPackageCategory(tools);
			media = new MediaInfo { SoftwareName = "Editor", Vendor = "BraviDor", Version = "2", Language = "EN" };
			media.Revisions.Add(new MediaRevision(media.Id, 1));
			Manager.UpdateMedia(media);
			// A media file whose length, 5, counts towards the size checked in the zip test.
			File.WriteAllText(Path.Combine(Manager.GetPackageMediaRevisionPath(media.Revisions[0]), "setup.exe"), "media");
			package = new Package { Name = "Editor", PackageCategory = tools, MediaRevision = media.Revisions[0] };
			Manager.AddPackage(package);
			foreach (var name in new[] { "Server", "Host" })
			{
				// Each global gets its lower-case name as value; that is the server override value
				// checked later.
				Manager.AddVariable(new Variable { Name = name, ParentId = package.Id, Value = name.ToLower(), VariableScope = new VariableScope { IsGlobal = true } });
			}
			Manager.AddActionItem(package.Id, new ActionItem { ActionSetId = Guid.NewGuid(), Name = "Install" });
			Directory.CreateDirectory(Path.Combine(package.Path, "Files"));
			File.WriteAllText(Path.Combine(package.Path, "Files", "setup.ini"), "[setup]");
			var layer = new Layer { Name = "Base" };
			layer.Packages.Add(new LayerPackage(package, 1));
			Manager.AddLayer(layer);
			var collection = new Collection { Name = "Web", Parent = new Collection { Name = "All" } };
			collection.Layers.Add(new CollectionLayer(layer, 1));
			Manager.AddCollection(collection.Parent);
			Manager.AddCollection(collection);
			var computer = new Computer { Name = "localhost", CollectionId = collection.Id };
			Manager.AddComputer(computer);

			var blueprint = new AMBlueprint { Name = "Web", Version = "1", Author = "Ann", Company = "BraviDor", Description = "Web servers", Location = Path.Combine(folder, "web.zip") };
			// UpdateCollections builds the blueprint's collection wrappers from the controller's
			// environment; the Web wrapper and its variable wrappers are then taken from it.
			blueprint.UpdateCollections(UIDataController.Controller.Environment.Collections);
			web = blueprint.Collections.Single(c => c.Name == "Web");
			// The computer is added to the Web wrapper here; collection links take their values
			// from these wrappers' computers.
			web.Computers.Add(new UiComputer(computer));
			server = web.GetGlobalVariables().Single(v => v.Variable.Name == "Server");
			host = web.GetGlobalVariables().Single(v => v.Variable.Name == "Host");
			// Host is linked to Server through a value link named Server, the starting link the
			// link tests grow and shrink.
			blueprint.LinkVariables(new List<UiVariable> { host }, server, new VariableLinkToValue { Name = "Server" });
			blueprint.MemorizePackageMedias();
			return blueprint;
		}

		[Fact]
		public void Build_TakesTheCollectionsWithTheirContent_AndDropsWhatLeavesTheEnvironment()
		{
			var blueprint = Build();
			// Order numbers decide GetCollections order, so Web (1) comes before All (2).
			blueprint.Collections.Single(c => c.Name == "All").OrderNumber = 2;
			web.OrderNumber = 1;

			Assert.Equal(new[] { "Web", "All" }, blueprint.GetCollections().Select(c => c.Name));
			// CollectionHierarchy holds the parent chain, here only All.
			Assert.Equal("All", web.CollectionHierarchy);
			// Categories are listed parent first.
			Assert.Equal(new[] { "Apps", "Tools" }, blueprint.PackageCategories.Select(c => c.PackageCategory.Name));
			Assert.Equal("Base", web.GetLayers().Single().Layer.Name);
			Assert.Equal("Install", blueprint.Packages.Single().ActionSets.Single().ActionItems.Single().Name);
			// Making Server visible turns it into an override on the Web collection carrying its
			// current value, server; clearing removes every override again.
			blueprint.AddVisibleVariable(server.Variable.Id, package.Id);
			blueprint.SetCollectionPackageOverrides();
			Assert.Equal("server", web.Collection.OverriddenVariables.Single().Value);
			blueprint.ClearCollectionPackageOverrides();
			Assert.Empty(web.Collection.OverriddenVariables);

			// After Web leaves the environment, pruning drops it from the blueprint together with
			// the visible variables and value links on its variables; All keeps its order number
			// 2.
			Manager.DeleteCollection(web.Id);
			blueprint.PruneCollections();
			Assert.Equal(2, blueprint.Collections.Single().OrderNumber);
			Assert.Empty(blueprint.VisibleVariableIds);
			Assert.Empty(blueprint.VariableLinks);
		}

		[Fact]
		public void LinkRules_JoinValueLinks_AndCollectionLinksTakeTheComputers()
		{
			var blueprint = Build();
			var port = new UiVariable(new Variable { Name = "Port", ParentId = package.Id, Value = "" });
			// Linking Port to Server joins the existing link, so Host's link now has three
			// members.
			blueprint.LinkVariables(new List<UiVariable> { port }, server);
			Assert.Equal(3, blueprint.GetVariableLink(host).LinkedVariables.Count);
			// Unlinking Port leaves Server and Host in their earlier order.
			blueprint.UnlinkVariables(new List<UiVariable> { port });
			Assert.Equal(new[] { server, host }, blueprint.GetVariableLink(server).LinkedVariables);

			// Once Port is tied to Web, linking it to Server moves the whole value link into
			// collection links: no value links remain and Server and Host follow Port to Web.
			blueprint.CollectionLinks.LinkVariableToCollection(port, web, CollectionLinkComputer.Last, CollectionLinkProperty.Name);
			blueprint.LinkVariables(new List<UiVariable> { port }, server);
			Assert.Empty(blueprint.VariableLinks);
			Assert.Equal(new[] { port, server, host }, blueprint.CollectionLinks.GetCollectionLinks(web).Select(l => l.LinkedVariable));

			var link = blueprint.CollectionLinks.GetVariableToCollectionLink(host);
			// A second computer makes Last differ from First, which stays localhost.
			web.Computers.Add(new UiComputer(new Computer { Name = "127.0.0.1" }));
			// With true the computer's actual property is used: Last with Name gives the second
			// computer's name, 127.0.0.1.
			blueprint.SetValueForCollectionLink(link, true);
			Assert.Equal("127.0.0.1", host.Value);
			link.Computer = CollectionLinkComputer.First;
			link.Property = CollectionLinkProperty.Fqdn;
			// With false only a label is written, the first computer's name followed by the
			// property in brackets; with true the FQDN of localhost comes out as localhost.
			blueprint.SetValueForCollectionLink(link, false);
			Assert.Equal("localhost (FQDN)", host.Value);
			blueprint.SetValueForCollectionLink(link, true);
			Assert.Equal("localhost", host.Value);
			link.Computer = CollectionLinkComputer.All;
			link.Property = CollectionLinkProperty.IpAddress;
			link.Separator = ";";
			blueprint.SetValueForCollectionLink(link, true);
			Assert.Equal("127.0.0.1;127.0.0.1", host.Value);

			var all = blueprint.Collections.Single(c => c.Name == "All");
			// Linking a variable that is already tied to a collection updates the same link object
			// instead of adding one; its text shows the collection, computer choice and property.
			blueprint.CollectionLinks.LinkVariableToCollection(host, all, CollectionLinkComputer.Last, CollectionLinkProperty.Name, ",");
			Assert.Same(link, blueprint.CollectionLinks.GetVariableToCollectionLink(host));
			Assert.Equal("All (Last, Name)", link.ToString());
			Assert.Equal(",", link.Separator);
			// localhost resolves, while a name under the reserved .invalid domain cannot.
			Assert.True(web.Computers[0].CanResolveNetworkName());
			Assert.False(new UiComputer(new Computer { Name = "no-such-host.invalid" }).CanResolveNetworkName());
		}

		[Fact]
		public void CanLinkVariables_NeedsOneValueType_AndListsWithTheSameChoices()
		{
			UiVariable Var(object value) => new UiVariable(new Variable { Value = value });
			UiVariable List(params string[] values)
			{
				var list = new BraviDor.Data.Types.List();
				list.PossibleValues.AddRange(values);
				return Var(list);
			}

			// Linking needs the same value type on both sides and refuses null, whether a null
			// variable or a null value.
			Assert.True(VariableLinkToValue.CanLinkVariables(Var("a"), Var("b")));
			Assert.False(VariableLinkToValue.CanLinkVariables(Var("a"), Var(true)));
			Assert.False(VariableLinkToValue.CanLinkVariables(Var("a"), null));
			// Lists count as the same when their sets of choices match, ignoring order and
			// duplicates; a list with an extra choice is refused.
			Assert.True(VariableLinkToValue.CanLinkVariables(List("a", "b", "b"), List("b", "a")));
			Assert.False(VariableLinkToValue.CanLinkVariables(List("a"), List("a", "b")));
			Assert.False(VariableLinkToValue.CanLinkVariables(Var(null), Var("a")));
			// A variable with a null value counts as default.
			Assert.True(Var(null).IsDefault());
		}

		[Fact]
		public void ValidateMetadata_NamesTheFirstBadField()
		{
			// Each case breaks one field of an otherwise valid blueprint, and the result must name
			// that field: Version must be a whole number, not negative, and 99999999999 is beyond
			// Int32.MaxValue; Location passes as the test folder but fails as a bare file name.
			var cases = new Dictionary<Action<AMBlueprint>, string>
			{
				{ b => b.Name = "", "Name" }, { b => b.Version = "", "Version" }, { b => b.Version = "1.0", "Version" }, { b => b.Version = "-1", "Version" },
				{ b => b.Version = "99999999999", "Version" }, { b => b.Author = null, "Author" }, { b => b.Company = "", "Company" },
				{ b => b.Description = "", "Description" }, { b => b.Location = "", "Location" }, { b => b.Location = "web.zip", "Location" }
			};
			foreach (var bad in cases)
			{
				var blueprint = new AMBlueprint { Name = "Web", Version = "0", Author = "Ann", Company = "BraviDor", Description = "Web", Location = folder };
				// Checked valid first, so each failure comes only from the single change.
				Assert.True(blueprint.ValidateMetadata().IsValid);
				bad.Key(blueprint);
				var result = blueprint.ValidateMetadata();
				Assert.False(result.IsValid);
				Assert.Equal(bad.Value, result.PropertyName);
				Assert.DoesNotContain("neagative", result.ValidationMessage);
			}
		}

		[Fact]
		public void SaveToZip_ReportsProgress_AndLoadsBackEqual()
		{
			var blueprint = Build();
			blueprint.ExportMedia = true;
			var stages = new List<string>();
			var done = new List<ProgressInfo>();
			// The zipper raises TaskChanged for each stage; the last stage text must be Complete.
			var zipper = blueprint.GetBluePrintZipper();
			zipper.TaskChanged += (s, e) => stages.Add(((TaskChangedEventArgs)e).TaskStage);

			// Only done reports are kept, and exactly one is expected.
			zipper.SaveToZip(new AMProgress(p => { if (p.IsDone) done.Add(p); }), CancellationToken.None);

			var loaded = AMBlueprint.Load(blueprint.Location);
			Assert.Equal(blueprint, loaded);
			Assert.Equal("Complete.", stages.Last());
			Assert.Single(done);
			// FullSize is the zip's size on disk, while GetSize adds the package file, the media
			// file and the media's Media.xml: 7 + 5 + that XML length.
			Assert.Equal(new FileInfo(blueprint.Location).Length, loaded.FullSize);
			var mediaXml = new FileInfo(Path.Combine(Manager.MediaPathResolver.GetImportedMediaDirectoryPath(media.Id), "Media.xml"));
			Assert.Equal("[setup]".Length + "media".Length + mediaXml.Length, loaded.GetSize());
			Assert.True(loaded.MediaIncluded);
			// The state depends on ExportMedia and on whether the media is still in the
			// environment: present gives ExistsInEnvironment without export and ExistsInBlueprint
			// with it; after deletion, MissingButExistsInBlueprint with export and Missing
			// without.
			MediaImportState State(bool export)
			{
				loaded.ExportMedia = export;
				return loaded.PackageMediaStorage.Single().Item2;
			}
			Assert.Equal(MediaImportState.ExistsInEnvironment, State(false));
			Assert.Equal(MediaImportState.ExistsInBlueprint, State(true));
			Manager.DeleteMedia(media);
			Assert.Equal(MediaImportState.MissingButExistsInBlueprint, State(true));
			Assert.Equal(MediaImportState.Missing, State(false));
		}

		[Fact]
		public void SaveAndDeploy_StopWhenCancelled_KeepingTheSavedBlueprint()
		{
			var blueprint = Build();
			var zipper = blueprint.GetBluePrintZipper();
			var cancellation = new CancellationTokenSource();
			// A token cancelled beforehand stops the save before any file is written.
			cancellation.Cancel();
			Assert.ThrowsAny<OperationCanceledException>(() => zipper.SaveToZip(new AMProgress(null), cancellation.Token));
			Assert.Empty(Directory.GetFiles(folder));

			// A complete save, then a second save cancelled at its first stage change; the file
			// from the first save stays and still loads equal.
			zipper.SaveToZip();
			cancellation = new CancellationTokenSource();
			zipper.TaskChanged += (s, e) => cancellation.Cancel();
			Assert.ThrowsAny<OperationCanceledException>(() => zipper.SaveToZip(new AMProgress(null), cancellation.Token));
			Assert.Equal(blueprint, AMBlueprint.Load(Directory.GetFiles(folder).Single()));

			// Deployment into a fresh environment is cancelled as soon as the files step starts.
			Manager.ReadEnvironment(TestStore.NewEnvironmentId());
			cancellation = new CancellationTokenSource();
			var progress = new AMProgress(p => { if (p.Message == "Importing Files...") cancellation.Cancel(); });
			Assert.ThrowsAny<OperationCanceledException>(() => new BlueprintImporter(blueprint, blueprint.Location).Start(progress, cancellation.Token));
		}

		[Fact]
		public void Package_WithoutMediaStorage_IsSavedWithoutARevision()
		{
			var uiPackage = Build().Packages.Single();
			// Without media storage the saved package has no media revision.
			uiPackage.MediaStorage = null;

			uiPackage.Save();

			Assert.Null(UIDataController.Controller.Environment.Packages.Single(p => p.Id == package.Id).MediaRevision);
		}

		[Fact]
		public void Deploy_PutsTheBlueprintIntoAnotherEnvironment()
		{
			var blueprint = Build();
			blueprint.ExportMedia = true;
			blueprint.AddVisibleVariable(server.Variable.Id, package.Id);
			blueprint.AddVisibleVariable(host.Variable.Id, package.Id);
			blueprint.SetCollectionPackageOverrides();
			blueprint.CollectionLinks.LinkVariableToCollection(host, web, CollectionLinkComputer.First, CollectionLinkProperty.IpAddress);
			blueprint.GetBluePrintZipper().SaveToZip();
			Manager.DeleteMedia(media);
			var loaded = AMBlueprint.Load(blueprint.Location);
			// Media is imported only when the blueprint has content and includes media; the source
			// media was deleted, so the file checked last must come back from the blueprint.
			loaded.ExportMedia = loaded.GetSize() > 0 && loaded.MediaIncluded;
			// The value link's members get db01, and the swap turns them into collection overrides
			// carrying that value.
			loaded.VariableLinks.Single().LinkedVariables.ForEach(v => v.Value = "db01");
			loaded.SwapCollectionOverridesForVariableLinks();
			var targetId = TestStore.NewEnvironmentId();
			Manager.ReadEnvironment(targetId);
			// The target already holds a computer named old, listed for removal, while new is
			// added; afterwards new belongs to Web and old's collection id is Guid.Empty.
			var old = new Computer { Name = "old" };
			Manager.AddComputer(old);
			var computers = new BlueprintImporter.ComputerInfo { AddedComputers = new List<Computer> { new Computer { Name = "new" } }, RemovedComputers = new List<Guid> { old.Id } };
			var messages = new List<string>();

			new BlueprintImporter(loaded, blueprint.Location, computers).Start(new AMProgress(p => messages.Add(p.Message)), CancellationToken.None);

			var target = new AMUIDataManager(targetId).Environment;
			Assert.Contains("Importing Collections...", messages);
			Assert.Equal("Apps", target.PackageCategories.Single(c => c.Name == "Tools").Parent.Name);
			var deployed = target.Collections.Single(c => c.Name == "Web");
			Assert.Equal("All", deployed.Parent.Name);
			var deployedPackage = deployed.Layers.Single().Layer.Packages.Single().Package;
			Assert.Equal(new[] { "127.0.0.1", "db01" }, deployed.OverriddenVariables.OrderBy(v => v.Name).Select(v => v.Value));
			Assert.Equal(new[] { "Host", "Server" }, target.GetGlobalVariables(package.Id).Select(v => v.Name).OrderBy(n => n));
			Assert.Equal("Install", deployedPackage.ActionSets.Single().ActionItems.Single().Name);
			Assert.True(File.Exists(Path.Combine(deployedPackage.Path, "Files", "setup.ini")));
			Assert.Equal(new[] { deployed.Id, Guid.Empty }, target.Computers.OrderBy(c => c.Name).Select(c => c.CollectionId));
			Assert.True(File.Exists(Path.Combine(Manager.GetPackageMediaRevisionPath(media.Revisions[0]), "setup.exe")));
		}

		[Fact]
		public void Deploy_NumbersACollectionOrLayerWhoseNameIsTaken()
		{
			var blueprint = Build();
			blueprint.GetBluePrintZipper().SaveToZip();
			Manager.ReadEnvironment(TestStore.NewEnvironmentId());
			// Web, Web (1) and Base are taken, so the deployed items get the next free number, Web
			// (2) and Base (1), while All is free and kept as is.
			Manager.AddCollection(new Collection { Name = "Web" });
			Manager.AddCollection(new Collection { Name = "Web (1)" });
			Manager.AddLayer(new Layer { Name = "Base" });

			new BlueprintImporter(blueprint, blueprint.Location).Start();

			var environment = UIDataController.Controller.Environment;
			var names = environment.Collections.Select(c => c.Name).Concat(environment.Layers.Select(l => l.Name));
			Assert.Equal(new[] { "All", "Base", "Base (1)", "Web", "Web (1)", "Web (2)" }, names.OrderBy(n => n));
		}

		[Fact]
		public void SaveToFolder_WritesBinFilesAndMedia_AndLoadsBack()
		{
			var blueprint = Build();
			blueprint.ExportMedia = true;
			Manager.AddPackage(new Package { Name = "Viewer" });
			// Viewer is added to the blueprint after Build, so the saved folder holds two
			// packages.
			blueprint.NewPackage(UIDataController.Controller.Environment.Packages.Last());

			// Saving to a folder writes <name>.bin, package files under Files/<package id>, and
			// media under Media/<media id>/<revision number>.
			blueprint.Save(folder);

			// A blueprint loaded from a folder takes the .bin path as its Location.
			var loaded = AMBlueprint.LoadFromFolder(Path.Combine(folder, "Web.bin"));
			Assert.Equal(blueprint, loaded);
			Assert.Equal(Path.Combine(folder, "Web.bin"), loaded.Location);
			Assert.True(File.Exists(Path.Combine(folder, "Files", package.Id.ToString(), "setup.ini")));
			Assert.Equal(Path.Combine(folder, "Media", media.Id.ToString()), Directory.GetDirectories(Path.Combine(folder, "Media")).Single());
			Assert.True(File.Exists(Path.Combine(folder, "Media", media.Id.ToString(), "1", "setup.exe")));
		}
	}
}
