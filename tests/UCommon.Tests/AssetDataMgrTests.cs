using UCommon.AssetTransport;
using Xunit;

namespace DevTools.Tests
{
    public class AssetDataMgrTests
    {
        [Fact]
        public void TheSameIdGivesTheSameRecordAndANewIdANewOne()
        {
            // The singleton keeps one record per id and hands the same object back for a repeated
            // id.
            var first = AssetDataMgr.GetInstance().GetAssetDataById("model-1");

            Assert.Same(first, AssetDataMgr.GetInstance().GetAssetDataById("model-1"));
            Assert.NotSame(first, AssetDataMgr.GetInstance().GetAssetDataById("model-2"));
        }
    }
}
