/*
 * Tests maintenance status, stored as one XML file per computer under
 * Central/<environment>/monitoring/maintenance/<collection>. The collection reader returns every
 * computer's file, the computer reader only the file named after that computer, and a reset
 * empties both.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using BraviDor.UI.Data;
using Xunit;

namespace BraviDor.Tests.Admin
{
	public class MaintenanceTests
	{
		/// <summary>
		/// Writes the maintenance status file that a computer's agent writes.
		/// </summary>
		private static void WriteStatus(Guid environmentId, Guid collectionId, Guid computerId, string state)
		{
			// The file name is the computer id, which the reader turns back into ComputerId.
			var folder = Path.Combine(TestStore.Central, environmentId.ToString(), "monitoring", "maintenance", collectionId.ToString());
			Directory.CreateDirectory(folder);
			new XElement("Maintenance", new XAttribute("State", state), new XAttribute("Time", new DateTime(2024, 1, 31, 13, 5, 9)))
				.Save(Path.Combine(folder, computerId + ".xml"));
		}

		[Fact]
		public void ReadMaintenanceStatus_GivesTheComputersFiles_AndResetClearsThem()
		{
			var environmentId = TestStore.NewEnvironmentId();
			var collectionId = Guid.NewGuid();
			var first = Guid.NewGuid();
			WriteStatus(environmentId, collectionId, first, "Done");
			WriteStatus(environmentId, collectionId, Guid.NewGuid(), "Running");
			var manager = new AMUIDataManager(environmentId);

			// States are sorted before comparing so the test does not depend on file enumeration
			// order.
			Assert.Equal(new[] { "Done", "Running" }, manager.ReadCollectionMaintenanceStatus(collectionId).Computers.Select(c => c.State).OrderBy(s => s));
			var computer = Assert.Single(manager.ReadComputerMaintenanceStatus(collectionId, first).Computers);
			Assert.Equal(first, computer.ComputerId);
			Assert.Equal(new DateTime(2024, 1, 31, 13, 5, 9), computer.Time);

			// After the reset both readers give an empty Computers list, not null.
			manager.ResetMaintenance(collectionId);
			Assert.Empty(manager.ReadCollectionMaintenanceStatus(collectionId).Computers);
			Assert.Empty(manager.ReadComputerMaintenanceStatus(collectionId, first).Computers);
		}
	}
}
