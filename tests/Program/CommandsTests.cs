using System.Collections.Generic;
using Xunit;

namespace FacebookDiscovery.Tests.Program
{
    [Collection("FacebookStandIn")]
    public class CommandsTests
    {
        /// <summary>
        /// A command is "/" and its text in any case; what follows the first space is its parameter, and a
        /// bare command gets an empty one (handlers trim it).
        /// </summary>
        [Fact]
        public void TypedCommandIsRecognisedAndRaisedWithTheTextAfterTheFirstSpace()
        {
            Command greet = Commands.Register("greet", "greet", "Say hello", CommandCategories.General);
            List<string> raised = new List<string>();
            Commands.CommandRaisedHandler shared = (sender, c, param) => raised.Add(c.CommandText + ":" + param);
            greet.Raised += (sender, c, param) => raised.Add(param);
            Commands.CommandRaised += shared;
            try
            {
                Assert.True(Commands.IsCommand("/Greet Bob and Carol"));
                Assert.False(Commands.IsCommand("greet"));
                Assert.False(Commands.IsCommand("/greeting"));

                Commands.RaiseCommand(this, "/GREET  Bob");
                Commands.RaiseCommand(this, "/greet");
                Commands.RaiseCommand(this, "/nosuch Bob");

                Assert.Equal(new[] { "greet: Bob", " Bob", "greet:", "" }, raised);
            }
            finally
            {
                Commands.CommandRaised -= shared;
                Commands.Deregister(greet);
            }
        }
    }
}
