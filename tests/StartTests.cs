/*
 * Runs one start-to-finish session: a master, a server and a client are started on one Play, which
 * is disposed of at the end of the using block. The client is steered by text commands passed to
 * Play.Do, and each expectation is asserted on the result of Play.Until with the play's string
 * added to the message, so a failure also shows its state. The steps build on each other: the
 * account registered midway is the one the last, wrong-password login is checked against.
 */
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void TheClientListsTheServerAndRegistersAnAccountThatThenNeedsItsPassword()
    {
        using (Play play = new Play())
        {
            play.Master();
            play.Server();
            play.Client();
            Assert.True(Play.Until(() => Play.Shows("Hello from the news") && Play.Shows("v1.0")), "main menu with news and version" + play);

            Play.Do("click Multiplayer");
            Assert.True(Play.Until(() => Play.Shows("Server")), "the server is listed" + play);
            Play.Do("click Server");
            Play.Do("click Join");
            Assert.True(Play.Until(() => Object.FindObjectsOfType<LoginMenu>().Length > 0), "login menu" + play);

            Play.Do("type Username carl");
            Play.Do("type Password secret");
            Play.Do("click Confirm");
            // The first login comes before registering, so it must fail because the server does
            // not know the name yet.
            Assert.True(Play.Until(() => Play.Shows("Login failed")), "an unknown name fails" + play);

            Play.Do("click Register");
            Play.Do("type Username carl");
            Play.Do("type Password secret");
            Play.Do("click Confirm");
            Assert.True(Play.Until(() => Play.Shows("Welcome to Server")), "registered, logged in, server info shown" + play);

            Play.Do("click Close");
            Play.Do("key Escape tap");
            Play.Do("click Disconnect");
            Assert.True(Play.Until(() => Play.Shows("v1.0")), "back at the title" + play);
            // The player file is awaited on its own, and the later login depends on that saved
            // account.
            Assert.True(Play.Until(() => System.IO.File.Exists(System.IO.Path.Combine(play.data, "server", "PlayerData", "carl.dat"))), "saved on leaving" + play);
            Play.Do("click Multiplayer");
            // The second join goes through the Localhost entry instead of the listed server. The
            // same name with another password must then be refused.
            Play.Do("click Localhost");
            Assert.True(Play.Until(() => Object.FindObjectsOfType<LoginMenu>().Length > 0), "login menu again" + play);
            Play.Do("type Username carl");
            Play.Do("type Password wrong");
            Play.Do("click Confirm");
            Assert.True(Play.Until(() => Play.Shows("Login failed")), "a wrong password fails" + play);
        }
    }
}
