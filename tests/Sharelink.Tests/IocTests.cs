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
            // As MainActivity.SetIoc does at start-up.
            var decoder = new Decoder();
            var container = new SimpleContainer();
            container.Register<IDependencyContainer>(_ => container);
            container.Register<i_a01>(_ => decoder);
            Resolver.SetResolver(container.GetResolver());

            Assert.True(Resolver.IsSet);
            Assert.Same(decoder, Resolver.Resolve<i_a01>());
            Assert.Null(Resolver.Resolve<IElsService>());

            // As the Locator does, through the container it resolves: a factory runs on each resolve.
            Resolver.Resolve<IDependencyContainer>().Register(t => new AppResource(new byte[0], "k"));
            var first = Resolver.Resolve<AppResource>();
            Assert.Equal("k", first.k);
            Assert.NotSame(first, Resolver.Resolve<AppResource>());
        }
    }
}
