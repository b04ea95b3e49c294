/*
 * Exercises IntegracaoFastChannel against the server started by FastChannelFixture, whose seeded
 * orders fix the expected values: 1001 at status 1 (Novo), 1002 at 2, 1003 at 3. A new
 * IntegracaoFastChannel is built for each test, but the server's order state is shared, so a
 * status change made by one test stays visible to the others; each order is touched by one test
 * only. The wrong-secret test rewrites Parametros.xml and must restore it before later tests ask
 * for a token.
 */
using IntegracaoApiFastChannel.Request;
using IntegracaoApiFastChannel.Response;
using System;
using System.Linq;
using System.Threading;
using Xunit;

namespace IntegracaoApiFastChannel.Tests
{
    public class IntegracaoFastChannelTests : IClassFixture<FastChannelFixture>
    {
        private readonly FastChannelFixture _fastChannel;
        private readonly IntegracaoFastChannel _integracao = new IntegracaoFastChannel();

        public IntegracaoFastChannelTests(FastChannelFixture fastChannel)
        {
            _fastChannel = fastChannel;
        }

        [Fact]
        public void GetToken_DevolveOTokenEGuardaAteExpirar()
        {
            TokenResponse token = _integracao.GetToken();

            Assert.Equal("Bearer", token.token_type);
            Assert.NotEmpty(token.access_token);
            // Expects the second call to return the very same object, that is, a token kept until
            // it expires rather than a new request.
            Assert.Same(token, _integracao.GetToken());
        }

        [Fact]
        public void GetOrderCurrentStatus_DevolveOStatusDoPedido()
        {
            OrderCurrentStatusResponse response = _integracao.GetOrderCurrentStatus(1001);

            Assert.True(response.Success);
            Assert.Equal(1001, response.Payload.OrderId);
            Assert.Equal("Novo", response.Payload.OrderStatusName);
            // Order 1001 is at status 1, and the statuses listing 1 among their previous ids are 2
            // and 5, so 2 must be offered.
            Assert.Contains(2, response.Payload.PossibleNextStatuses.Select(s => s.OrderStatusId));
        }

        [Fact]
        public void SetOrderCurrentStatus_MudaOStatusDoPedido()
        {
            OrderCurrentStatusResponse response = _integracao.SetOrderCurrentStatus(new OrderCurrentStatusRequest { OrderId = 1002, OrderStatusId = 3 });

            Assert.True(response.Success);
            Assert.Equal(3, response.Payload.OrderStatusId);
            Assert.Equal(3, _integracao.GetOrderCurrentStatus(1002).Payload.OrderStatusId);
        }

        [Fact]
        public void SetProductPrice_GravaOPreco()
        {
            PricesResponse response = _integracao.SetProductPrice("SKU-10", new PricesRequest { PriceTableId = 1, ListPrice = 150, SalePrice = 120 });

            Assert.True(response.Success);
            Assert.Equal("SKU-10", response.Payload.Id);
            Assert.Equal(150, response.Payload.LisPrice);
            Assert.Equal(120, response.Payload.SalePrice);
        }

        [Fact]
        public void GetToken_ComSecretErrado_LancaARespostaDoServidor()
        {
            _fastChannel.GravarParametros("errado");
            try
            {
                // Assert.Throws demands exactly Exception, not a subclass; the message is expected
                // to carry the server's 400 text, which names client_secret.
                Exception ex = Assert.Throws<Exception>(() => _integracao.GetToken());
                Assert.Contains("client_secret", ex.Message);
            }
            finally
            {
                _fastChannel.GravarParametros(FastChannelFixture.ClientSecret);
            }
        }

        [Fact]
        public void PedidoDesconhecidoEStatusQueNaoPodeSeguir_DevolvemSuccessFalse()
        {
            OrderCurrentStatusResponse desconhecido = _integracao.GetOrderCurrentStatus(9999);
            Assert.False(desconhecido.Success);
            Assert.Equal(404, desconhecido.HttpStatusCode);
            Assert.Contains("9999", desconhecido.ResponseStatus.Message);

            // Order 1003 is at status 3, whose only possible next status is 4, so moving it back
            // to 1 gets a 400.
            OrderCurrentStatusResponse naoPermitido = _integracao.SetOrderCurrentStatus(new OrderCurrentStatusRequest { OrderId = 1003, OrderStatusId = 1 });
            Assert.False(naoPermitido.Success);
            Assert.Equal(400, naoPermitido.HttpStatusCode);
            Assert.Contains("não pode seguir", naoPermitido.ResponseStatus.Message);
        }

        [Fact]
        public void TokenResponse_IsExpired_ComExpiresInZeroOuPassadoOTempo()
        {
            Assert.True(new TokenResponse { expires_in = 0 }.IsExpired());

            TokenResponse token = new TokenResponse { expires_in = 1 };
            Assert.False(token.IsExpired());
            // 1100 ms passes the one-second lifetime with a 100 ms margin.
            Thread.Sleep(1100);
            Assert.True(token.IsExpired());
        }
    }
}
