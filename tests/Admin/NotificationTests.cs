/*
 * Checks that saved notifications are listed back oldest first whatever their save order, and that
 * marking one read changes both the object and its stored copy.
 */
using System;
using System.Linq;
using BraviDor.Data;
using BraviDor.UI.Data;
using Xunit;

namespace BraviDor.Tests.Admin
{
	public class NotificationTests
	{
		[Fact]
		public void SavedNotifications_AreListed_AndOneIsMarkedRead()
		{
			var manager = new AMUIDataManager(TestStore.NewEnvironmentId());
			var older = new NotificationAction { Title = "Licence", Message = "Expires in 5 days", Time = new DateTime(2024, 1, 30) };
			manager.SaveNotificationToXml(new NotificationAction { Title = "Import", Message = "Done", Time = new DateTime(2024, 1, 31) });
			manager.SaveNotificationToXml(older);

			// The list is read after this call, so the true for the older item shows the read flag
			// reached the stored file, not only the object.
			manager.EditFileAsRead(older);

			var listed = manager.ReadNotificationFiles();
			Assert.Equal(new[] { "Licence", "Import" }, listed.Select(n => n.Title));
			Assert.Equal("Expires in 5 days", listed[0].Message);
			Assert.Equal(new[] { true, false }, listed.Select(n => n.IsRead));
			Assert.True(older.IsRead);
		}
	}
}
