/*
 * Wraps a cloned Computer with deployment status, status time and status text, none of which are
 * carried through serialization. Save writes the clone back by either adding it or updating the
 * matching computer in the environment. ToString gives a display string for a chosen link
 * property.
 */
using System;
using System.Linq;
using BraviDor.Data;

namespace BraviDor.UI.Data.Blueprints
{
	[Serializable]
	public class UiComputer
	{
		#region Private fields

		[NonSerialized]
		private DeploymentStatus _deploymentStatus;
		[NonSerialized]
		private DateTime _lastStatusTime;
		[NonSerialized]
		private string _lastStatusText;

		#endregion

		#region Properties

		public Computer Computer { get; set; }

		public string Name { get { return Computer.Name; } }

		public DeploymentStatus DeploymentStatus
		{
			get { return _deploymentStatus; }
			set { _deploymentStatus = value; }
		}

		public DateTime LastStatusTime
		{
			get { return _lastStatusTime; }
			set { _lastStatusTime = value; }
		}

		/// <summary>
		/// Initialized, Failed and Canceled count as processed; any other status, including
		/// Undetermined from the constructor, does not. UiCollection.IsProcessed needs every
		/// computer to pass this.
		/// </summary>
		public bool IsProcessed
		{
			get
			{
				return DeploymentStatus == DeploymentStatus.Initialized ||
					   DeploymentStatus == DeploymentStatus.Failed ||
					   DeploymentStatus == DeploymentStatus.Canceled;
			}
		}

		public string LastStatusText
		{
			get { return _lastStatusText; }
			set { _lastStatusText = value; }
		}

		#endregion

		#region Constructor

		public UiComputer(Computer computer)
		{
			LoadComputer(computer);
			_deploymentStatus = DeploymentStatus.Undetermined;
			_lastStatusTime = DateTime.MinValue;
			_lastStatusText = "";
		}

		private void LoadComputer(Computer computer)
		{
			Computer = (Computer) ObjectCloner.Clone(computer);
		}

		#endregion

		#region Public methods

		/// <summary>
		/// If no environment computer has this Id, the clone itself is added. Otherwise only Name
		/// and CollectionId are copied onto the existing computer before it is saved by id, so
		/// other edits to the clone are not written.
		/// </summary>
		public void Save()
		{
			Computer computer = UIDataController.Controller.Environment.Computers.FirstOrDefault(c => c.Id == Computer.Id);

			if (computer == null)
			{
				UIDataController.Controller.Manager.AddComputer(Computer);
			}
			else
			{
				computer.Name = Computer.Name;
				computer.CollectionId = Computer.CollectionId;
				UIDataController.Controller.Manager.SaveComputer(computer.Id);
			}
		}

		/// <summary>
		/// Without resolve, IP and FQDN give a labelled name such as "PC1 (FQDN)". With resolve,
		/// the looked-up value is used. An empty or null result, or any other property, falls back
		/// to Name.
		/// </summary>
		public string ToString(CollectionLinkProperty property, bool resolve)
		{
			string retVal = string.Empty;

			switch (property)
			{
				case CollectionLinkProperty.Name:
					retVal = Computer.Name;
					break;
				case CollectionLinkProperty.IpAddress:
					retVal = resolve ? Computer.GetIpAddress() : string.Format("{0} (IP address)", Computer.Name);
					break;
				case CollectionLinkProperty.Fqdn:
					retVal = resolve ? Computer.GetHostName() : string.Format("{0} (FQDN)", Computer.Name);
					break;
			}

			if (!String.IsNullOrEmpty(retVal))
			{
				return retVal;
			}

			return Computer.Name;
		}

		/// <summary>
		/// True only when both the host name and the IP address look up to non-empty text.
		/// </summary>
		public bool CanResolveNetworkName()
		{
			return !string.IsNullOrEmpty(Computer.GetHostName()) && !string.IsNullOrEmpty(Computer.GetIpAddress());
		}
		#endregion
	}
}
