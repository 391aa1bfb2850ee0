using Quabenor.DesktopSDK.AFP;
using Xunit;

namespace Quabenor.DesktopSDK.Tests.Afp
{
    public class PageAddressTests
    {
        [Fact]
        public void PageAddressParsesPrintsAndCountsAcrossABook()
        {
            var pa = new PageAddress("1.2.3.4.4094");
            Assert.Equal("1.2.3.4.4094", pa.ToString());
            // The fourth field is the book.
            Assert.Equal(4UL, (pa.pageAddress & (ulong)PageAddress.PaMaskGetbook) >> PageAddress.BookBitpos);

            // 4094 + 3 passes 4095 and carries into book 5 at page 1. Subtraction counts across
            // that boundary in either direction.
            PageAddress next = pa + 3;
            Assert.Equal("1.2.3.5.1", next.ToString());
            Assert.Equal(3, next - pa);
            Assert.Equal(-3, pa - next);
            // An empty permission mask passes, while the stream permission is not held.
            Assert.True(PageAddress.CheckPermission(pa, 0));
            Assert.False(PageAddress.CheckPermission(pa, PageAddress.PermissionStream));
        }

        [Theory]
        [InlineData("1.2.3.4")]
        [InlineData("1.2.3.4.5000")]
        [InlineData("a.b.c.d.e")]
        public void PageAddressRefusesABadString(string text)
        {
            Assert.Throws<AFPException>(() => new PageAddress(text));
        }

        [Fact]
        public void PenSerialRoundTripsAndABadSerialIsRefused()
        {
            var pen = new PenId("AJX-AAB-KCD-42");
            Assert.Equal("AJX-AAB-KCD-42", pen.ToString());
            Assert.Equal(0, PenId.SerialToId(pen.ToString(), out ulong id));
            Assert.Equal(pen.id, id);
            // Lower case and a short last group are rejected with an error code rather than an
            // exception.
            Assert.Equal(PenId.InvalidPenIdError, PenId.SerialToId("ajx-aab-kcd-4", out _));
            Assert.Throws<AFPException>(() => new PenId("not a serial"));
        }

        [Fact]
        public void IdFieldsAreSetAndReadWithoutTouchingTheOthers()
        {
            var region = new RegionId(0xBEEF, 0x1234, 0x7ABC, true, true);
            // Each setter changes only its own field.
            region.Id = 7;
            Assert.Equal((ushort)0x1234, region.InstanceId);
            Assert.Equal((ushort)0x7ABC, region.ZOrder);
            Assert.True(region.Occlusive && region.StoreStrokes);
            region.Occlusive = false;
            Assert.Equal((ushort)7, region.Id);
            Assert.True(region.StoreStrokes);

            var gfx = new GraphicsId(0xFFFF, 0x7FFF, true);
            gfx.IsControl = false;
            Assert.Equal((ushort)0xFFFF, gfx.Id);
            Assert.Equal((ushort)0x7FFF, gfx.ZOrder);
            gfx.Id = 1;
            Assert.False(gfx.IsControl);
            Assert.Equal((ushort)0x7FFF, gfx.ZOrder);

            // -1 sets every bit. Clearing ZOrder zeroes bits 48..62, leaving ~0x7FFF000000000000.
            var item = new ItemId(-1L);
            item.ZOrder = 0;
            Assert.Equal(~0x7FFF000000000000L, item.longId);
        }
    }
}
