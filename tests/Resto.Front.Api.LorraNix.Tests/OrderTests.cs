/*
 * Sends sample orders through Host's order and delete commands and inspects the JSON transactions
 * that the local NormeRo server recorded. Sums become integer minor units, refunds carry negated
 * amounts and name the sale, card payments are merged by auth code, and cash is reported once.
 * Variants are made by editing the sample JSON and writing it to a new file. One test calls
 * Item.ProductToItem directly.
 */
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Resto.Front.Api.LorraNix.JSON.Requests;
using Xunit;

namespace Resto.Front.Api.LorraNix.Tests
{
    public class OrderTests : PluginTest
    {
        private static readonly string Sample = Path.Combine(Orders, "sample-order.json");

        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets a freshly started plugin
        /// with no popup answers.
        /// </summary>
        public OrderTests()
        {
            Start();
        }

        /// <summary>The sample order changed by <paramref name="change"/>, written to a file for the stand-in's commands</summary>
        private static string SampleWith(Action<JObject> change)
        {
            var order = JObject.Parse(File.ReadAllText(Sample));
            change(order);
            // A new GUID file name for each call keeps variants from overwriting each other, and
            // PluginTest empties the folder before each test.
            string path = Path.Combine(ConfigsDirectory, Guid.NewGuid() + ".json");
            File.WriteAllText(path, order.ToString());
            return path;
        }

        /// <summary>
        /// A confirmed External payment whose additionalData.customData holds the auth XML; sum is
        /// in major units, so 23.20 here is 2320 in the transaction.
        /// </summary>
        private static JObject ExternalPayment(decimal sum, string customData) => JObject.FromObject(new
        {
            type = new { kind = "External" },
            status = "Confirmed",
            sum,
            additionalData = new { customData },
        });

        private static string Auth(string code) => $"<AuthData><AuthCode>{code}</AuthCode><Scheme>VISA</Scheme></AuthData>";

        [Fact]
        public void ClosedOrderIsSentAsSettledTransaction()
        {
            Host.Execute("order " + Sample);

            var transaction = Assert.Single(Transactions);
            Assert.Equal("SETTLED", (string)transaction["status"]);
            // 23.20 in the order gives 2320, and the tax of 464 is 20 percent of 2320.
            Assert.Equal(2320, (long)transaction["amount"]);
            Assert.Equal(464, (long)transaction["tax"]);
            Assert.Equal(new[] { "Borscht", "Kvass", "Margherita", "Pepperoni" }, transaction["items"].Select(i => (string)i["description"]));
            Assert.Equal("Sour cream", (string)transaction["items"][0]["modifications"][0]["description"]);
            Assert.Equal("167:83", $"{transaction["items"][0]["totalTaxAmount"]}:{transaction["items"][0]["tax"]}");
            Assert.Equal("Extra cheese", (string)transaction["items"][2]["modifications"][0]["description"]);
            var payment = Assert.Single(transaction["payments"]);
            Assert.Equal("CARD", (string)payment["type"]);
            Assert.Equal(2320, (long)payment["amount"]);
            Assert.Equal("A7K2Q9", (string)payment["card"]["authCode"]);
        }

        [Fact]
        public void StornedOrderAfterARestartRefundsNamingTheSale()
        {
            Host.Execute("order " + Sample);
            string saleId = (string)Transactions[0]["id"];
            // The sale's id has to survive the restart, because every refund item must name it as
            // originalTransactionId.
            Restart();

            Host.Execute("order " + Path.Combine(Orders, "storned.json"));

            var refund = Transactions[1];
            Assert.Equal(-2320, (long)refund["amount"]);
            Assert.Equal(-464, (long)refund["tax"]);
            Assert.All(refund["items"], i => Assert.Equal(saleId, (string)i["return"]["originalTransactionId"]));
            Assert.Equal(-1000, (long)refund["items"][0]["totalAmount"]);
            var kvass = refund["items"].Single(i => (string)i["description"] == "Kvass");
            // Here the Kvass line is -270 and its discount is +30, the opposite sign to the -30
            // that a 3.00 line sold for 2.70 gets in the last test.
            Assert.Equal("-270 Discount:30", $"{kvass["totalAmount"]} {kvass["modifications"][0]["description"]}:{kvass["modifications"][0]["totalAmount"]}");
            Assert.Equal(-2320, (long)Assert.Single(refund["payments"])["amount"]);
        }

        [Fact]
        public void DeletedOrderSendsTheRefund()
        {
            // No sale was sent first, yet deleting the storned order must still post the full
            // refund with a CARD payment.
            Host.Execute("delete " + Path.Combine(Orders, "storned.json"));

            var refund = Assert.Single(Transactions);
            Assert.Equal(-2320, (long)refund["amount"]);
            Assert.Equal("CARD", (string)Assert.Single(refund["payments"])["type"]);
        }

        [Fact]
        public void OrdersWithoutNormeRoAuthDataOrClosedElsewhereAreNotSent()
        {
            Host.Execute("order " + Path.Combine(Orders, "cash.json"));
            // Truncated AuthData XML and an empty customData must both keep the order from being
            // sent. Each variant gets a new id, so it counts as a distinct order.
            Host.Execute("order " + SampleWith(o => { o["id"] = Guid.NewGuid(); o["payments"] = new JArray(ExternalPayment(23.20m, "<AuthData><AuthCode>")); }));
            Host.Execute("order " + SampleWith(o => { o["id"] = Guid.NewGuid(); o["payments"] = new JArray(ExternalPayment(23.20m, "")); }));
            // Keeping the sample's id but naming another terminal as the last to change it must
            // also block sending. It must not add a third "haven't external payments to NormeRo."
            // line.
            Host.Execute("order " + SampleWith(o => o["lastChangedTerminalId"] = Guid.NewGuid()));

            Assert.Empty(Transactions);
            string output = FrontOutput.ToString();
            Assert.Contains("5d2e8b30-1a4c-4e7f-b2d9-6c3a0f1e8b22  haven't external payments.", output);
            Assert.Equal(2, output.Split('\n').Count(l => l.Contains("haven't external payments to NormeRo.")));
        }

        [Fact]
        public void CardPaymentsAreMergedByAuthCode()
        {
            // AAA payments of 10 and 8.20 merge into 1820, and BBB stays at 500.
            Host.Execute("order " + SampleWith(o => o["payments"] = new JArray(
                ExternalPayment(10, Auth("AAA")), ExternalPayment(5, Auth("BBB")), ExternalPayment(8.20m, Auth("AAA")))));

            var payments = Assert.Single(Transactions)["payments"];
            Assert.Equal(new[] { "AAA:1820", "BBB:500" }, payments.Select(p => $"{p["card"]["authCode"]}:{p["amount"]}"));
        }

        [Fact]
        public void CashPaymentsAreReportedOnceAsTheCashPart()
        {
            // Cash payments of 4 and 6 become one CASH entry of 1000, after the 1320 card entry.
            Host.Execute("order " + SampleWith(o => o["payments"] = new JArray(ExternalPayment(13.20m, Auth("AAA")),
                JObject.FromObject(new { type = new { kind = "Cash" }, status = "Confirmed", sum = 4m }),
                JObject.FromObject(new { type = new { kind = "Cash" }, status = "Confirmed", sum = 6m }))));

            var payments = Assert.Single(Transactions)["payments"];
            Assert.Equal(new[] { "CARD:1320", "CASH:1000" }, payments.Select(p => $"{p["type"]}:{p["amount"]}"));
        }

        [Fact]
        public void ComponentKeepsItsDiscountItsModifiersAndTheCommonModifiers()
        {
            Host.Execute("order " + SampleWith(o =>
            {
                // Gives the fourth order item's primary component a 3.50 result sum and its own
                // Basil modifier. Its transaction item must then list the discount, then Basil,
                // then the common Extra cheese.
                var primary = o["items"][3]["primaryComponent"];
                primary["resultSum"] = 3.50m;
                primary["modifiers"] = new JArray(JObject.FromObject(new { id = Guid.NewGuid(), price = 0.5m, amount = 1m, resultSum = 0.5m, taxPercent = 20m, product = new { name = "Basil", number = "903" } }));
            }));

            var margherita = Assert.Single(Transactions)["items"][2];
            Assert.Equal(new[] { "Discount", "Basil", "Extra cheese" }, margherita["modifications"].Select(m => (string)m["description"]));
        }

        [Fact]
        public void LineDiscountOrSurchargeBecomesAModification()
        {
            // With 3 and amount 1 against 2.7, the 0.30 gap gives Discount -30. 3 × 2 = 6 against
            // 6.5 gives Surcharge 50. 6 against 6 adds nothing, so Modifications stays null.
            var discounted = Item.ProductToItem(Guid.NewGuid(), "Kvass", "Drinks", 3m, 2.7m, 1m, 20m, "205", "l");
            var surcharged = Item.ProductToItem(Guid.NewGuid(), "Kvass", "Drinks", 3m, 6.5m, 2m, 20m, "205", "l");
            var plain = Item.ProductToItem(Guid.NewGuid(), "Kvass", "Drinks", 3m, 6m, 2m, 20m, "205", "l");

            Assert.Equal("Discount:-30", $"{discounted.Modifications.Single().Description}:{discounted.Modifications.Single().TotalAmount}");
            Assert.Equal("Surcharge:50", $"{surcharged.Modifications.Single().Description}:{surcharged.Modifications.Single().TotalAmount}");
            Assert.Null(plain.Modifications);
        }
    }
}
