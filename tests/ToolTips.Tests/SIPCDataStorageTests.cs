using System.Linq;
using System.Net.Sockets;
using Xunit;

namespace DevTools.Tests
{
    public class SIPCDataStorageTests
    {
        [Fact]
        public void ASecondProcessSharesTheStoreThroughItsPortUntilTheOwnerDisposesIt()
        {
            using (var x = new XDisplay())
            using (var packager = new Packager(x))
            {
                // A bare record, without IsStatusChange, Path or Progress, is still stored and
                // listed.
                packager.Write("{\"Guid\":\"g1\",\"Name\":\"Alpha\",\"Status\":3}");
                int port = packager.Port();
                // The store must hold g1 before this process connects and reads it.
                packager.WaitFor("PackageData g1", r => true);
                SIPCDataStorage.InitializeClientDataStorage(port);

                Assert.Equal("Alpha", SIPCDataStorage.GetValue<PackageData>("g1").Name);
                SIPCDataStorage.SetValue<PackageData>("g9", new PackageData { Guid = "g9", Name = "FromTest", Status = PackageStatus.Success });
                Assert.Equal("FromTest", (string)packager.WaitFor("PackageData g9", r => true)["Name"]);
                // A record set from this process shows a row in ToolTips as one sent on stdin
                // would.
                x.Window("【FromTe...】生成成功");
                Assert.Equal(new[] { "g1", "g9" }, SIPCDataStorage.GetList<PackageData>().Select(p => p.Guid).OrderBy(g => g));
                Assert.True(SIPCDataStorage.IsExist<PackageData>("g9"));
                // Existence is per type: the same key under Folder is not found.
                Assert.False(SIPCDataStorage.IsExist<Folder>("g9"));
                SIPCDataStorage.Remove<PackageData>("g9");
                Assert.False(SIPCDataStorage.IsExist<PackageData>("g9"));
            }

            // This process's own store must accept connections only until it is disposed.
            int ownPort = SIPCDataStorage.InitializeServertDataStorage();
            new TcpClient("127.0.0.1", ownPort).Close();
            SIPCDataStorage.DisposeDataStorgae(ownPort);
            // Once disposed, the port refuses connections.
            Assert.Throws<SocketException>(() => new TcpClient("127.0.0.1", ownPort));
        }
    }
}
