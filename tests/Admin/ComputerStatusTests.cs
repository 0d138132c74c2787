/*
 * Tests reading a computer's monitoring data from the central store. Each test writes the
 * per-parameter XML files an agent would leave under
 * Central/<environment>/monitoring/systems/<computer>, then asks an AMUIDataManager for that
 * environment to read them back. Files are written after the manager is created in one test and
 * before it in the others, so the readers go to disk on each call rather than at construction.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using BraviDor.Data;
using BraviDor.UI.Data;
using Xunit;

namespace BraviDor.Tests.Admin
{
	public class ComputerStatusTests
	{
		/// <summary>
		/// Writes the status file that a computer's agent writes, and gives its path.
		/// </summary>
		private static string WriteParameter(Guid environmentId, Guid computerId, string name, string value)
		{
			// The path holds both the environment id and the computer id, so files for the same
			// computer under another environment stay apart.
			var folder = Path.Combine(TestStore.Central, environmentId.ToString(), "monitoring", "systems", computerId.ToString());
			Directory.CreateDirectory(folder);
			var path = Path.Combine(folder, name + ".xml");
			// One element per file with Name, Value and a fixed Time, which the metrics test
			// compares exactly; the file name is the parameter name plus .xml.
			new XElement("Parameter", new XAttribute("Name", name), new XAttribute("Value", value), new XAttribute("Time", new DateTime(2024, 1, 31, 13, 5, 9)))
				.Save(path);
			return path;
		}

		[Fact]
		public void ReadComputerStatus_GivesTheComputerWithItsParameters_BothWays()
		{
			var environmentId = TestStore.NewEnvironmentId();
			var manager = new AMUIDataManager(environmentId);
			var computer = new Computer { Name = "PC-001" };
			manager.Environment.Computers.Add(computer);
			WriteParameter(environmentId, computer.Id, "FreeDisk", "12 GB");
			WriteParameter(environmentId, computer.Id, "Cpu", "7 %");

			// The plain and optimized readers must agree, so the same assertions run over the
			// result of each.
			foreach (var status in new[] { manager.ReadComputerStatus(computer.Id), manager.ReadComputerStatusOptimized(computer.Id) })
			{
				Assert.Equal("PC-001", status.Name);
				// Cpu was written after FreeDisk but is expected first, so the readers must give
				// parameters in name order, not write order.
				Assert.Equal(new[] { "Cpu=7 %", "FreeDisk=12 GB" }, status.Parameters.Select(p => p.Name + "=" + p.Value));
			}
			// An id that is not among the environment's computers gives null, not an empty status.
			Assert.Null(manager.ReadComputerStatus(Guid.NewGuid()));
		}

		[Fact]
		public void ReadComputerMetrics_ListsTheParameters_OrNoneWithoutFiles()
		{
			var environmentId = TestStore.NewEnvironmentId();
			var computerId = Guid.NewGuid();
			WriteParameter(environmentId, computerId, "Cpu", "7 %");
			var manager = new AMUIDataManager(environmentId);

			// Assert.Single also checks that the one written file gives exactly one metric.
			var metric = Assert.Single(manager.ReadComputerMetrics(computerId));
			Assert.Equal(new DateTime(2024, 1, 31, 13, 5, 9), metric.Time);
			// A computer with no folder gives an empty list instead of an exception.
			Assert.Empty(manager.ReadComputerMetrics(Guid.NewGuid()));
		}

		[Fact]
		public void StatusXmlFilePaths_AreReadOneByOne_AndAFileHeldOpenGivesKeyNull()
		{
			var environmentId = TestStore.NewEnvironmentId();
			var computerId = Guid.NewGuid();
			WriteParameter(environmentId, computerId, "Cpu", "7 %");
			// The same computer id under a second environment; Assert.Single below shows the path
			// lookup ignores it.
			WriteParameter(Guid.NewGuid(), computerId, "Other", "environment");
			var manager = new AMUIDataManager(environmentId);

			var path = Assert.Single(manager.GetComputerStatusXmlFilePaths(environmentId));
			var parameter = manager.ReadComputerStatusParameter(path);
			Assert.Equal("Cpu", parameter.Key);
			Assert.Equal("7 %", parameter.Value.Value);

			// FileShare.None keeps the manager from opening the file; the read then returns a pair
			// whose Key is null instead of throwing.
			using (new FileStream(path, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
			{
				Assert.Null(manager.ReadComputerStatusParameter(path).Key);
			}
		}
	}
}
