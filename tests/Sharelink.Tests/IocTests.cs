using Lanterex.IOC;
using Lanterex.Platform.Abstractions;
using Sharelink.Data.Abstractions.Services;
using Xunit;

namespace Sharelink.Tests
{
    public class IocTests
    {
        private class Decoder : i_a01
        {
            public string z(byte[] data, bool flag) => string.Empty;

            public byte[] e(byte[] data) => data;
        }

        [Fact]
        public void The_resolver_hands_out_what_was_registered_and_null_for_what_was_not()
        {
            // As MainActivity.SetIoc does at start-up; the process-wide Resolver is left to the app's
            // own start in the other tests.
            var decoder = new Decoder();
            var container = new SimpleContainer();
            container.Register<IDependencyContainer>(_ => container);
            container.Register<i_a01>(_ => decoder);
            var resolver = container.GetResolver();

            Assert.Same(decoder, resolver.Resolve<i_a01>());
            Assert.Null(resolver.Resolve<IElsService>());

            // As the Locator does, through the container it resolves: a factory runs on each resolve.
            resolver.Resolve<IDependencyContainer>().Register(t => new AppResource(new byte[0], "k"));
            var first = resolver.Resolve<AppResource>();
            Assert.Equal("k", first.k);
            Assert.NotSame(first, resolver.Resolve<AppResource>());
        }
    }
}
