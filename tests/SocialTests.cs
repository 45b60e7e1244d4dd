/*
 * Exercises chat, voice and the admin panel between two clients: carl on the test's own client and
 * dave in a second client process driven with Send. Each effect is checked on the side that should
 * receive it: chat and kicks on dave's screen, voice and timescale on carl's.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class SocialTests
{
    [Fact]
    public void ChatGoesToEveryoneAndOverTheSpeakersHead()
    {
        using (Play play = new Play())
        {
            Child other = play.Both();
            // T opens chat to everyone, which dave's screen must show with the sender's name; Y
            // opens local chat, which appears over the speaker's head instead.
            Play.Do("key T tap");
            Play.Do("type Message hello all");
            Play.Do("key Return tap");
            Assert.True(other.Shows("carl: hello all"), "global chat on dave's client" + play);
            other.Send("key Y tap");
            Assert.True(other.Shows("InputField Message"), "dave's chat menu" + play);
            other.Send("type Message over here");
            other.Send("key Return tap");
            Assert.True(Play.Until(() => Play.Player("dave").clPlayer.textTransform.GetComponent<UnityEngine.UI.Text>().text.Contains("over here")), "local chat over dave's head" + play);
        }
    }

    [Fact]
    public void VoiceIsRecordedSentAndPlayedOnTheSpeaker()
    {
        using (Play play = new Play())
        {
            // Dave's microphone: a second of a 440 Hz tone.
            string wav = Path.Combine(play.data, "tone.wav");
            Directory.CreateDirectory(play.data);
            // 16000 samples at 16 kHz make one second; each is 8000 times sin(2π·440·i/16000), so
            // the peak is 8000 of 32767, about 0.24 once read back as a float.
            short[] tone = Enumerable.Range(0, 16000).Select(i => (short)(8000 * Math.Sin(i * 2 * Math.PI * 440 / 16000))).ToArray();
            using (BinaryWriter w = new BinaryWriter(File.Create(wav)))
            {
                // A standard RIFF/WAVE header for 16-bit mono PCM: a 16-byte format chunk, format
                // 1, one channel, 16000 samples a second, 32000 bytes a second (16000 × 2) and
                // 2-byte blocks. The RIFF size is the 36 header bytes after it plus the data, so
                // 36 + 32000 = 32036 here.
                w.Write("RIFF".ToCharArray()); w.Write(36 + tone.Length * 2); w.Write("WAVEfmt ".ToCharArray());
                w.Write(16); w.Write((short)1); w.Write((short)1); w.Write(16000); w.Write(32000); w.Write((short)2); w.Write((short)16);
                w.Write("data".ToCharArray()); w.Write(tone.Length * 2);
                foreach (short s in tone)
                    w.Write(s);
            }
            // Set only while Both starts the clients, so the microphone file reaches the processes
            // launched then and none launched later.
            Environment.SetEnvironmentVariable("UNITY_MICROPHONE_WAV", wav);
            Child other;
            try
            {
                other = play.Both();
            }
            finally
            {
                Environment.SetEnvironmentVariable("UNITY_MICROPHONE_WAV", null);
            }
            AudioSource voice = Play.Player("dave").clPlayer.voiceSource;
            other.Send("key V down");
            Assert.True(Play.Until(() => voice.clip && voice.isPlaying), "dave's voice plays on carl's client" + play);
            float[] samples = new float[voice.clip.samples];
            voice.clip.GetData(samples, 0);
            // 0.05 is well under the tone's peak of about 0.24, which leaves room for encoding
            // loss while still failing on silence.
            Assert.True(samples.Max(Math.Abs) > 0.05f, "the decoded sound is not silence" + play);
            other.Send("key V up");
        }
    }

    [Fact]
    public void AnAdminKicksBansAndSetsTheTimescale()
    {
        using (Play play = new Play())
        {
            // The server has not run yet, so its folder is created before Admins.txt is written
            // into it.
            Directory.CreateDirectory(Path.Combine(play.data, "server"));
            File.WriteAllText(Path.Combine(play.data, "server", "Admins.txt"), "carl\n");
            Child other = play.Both();
            Assert.True(Play.Until(() => Scene.gameMan.clNetMan.myPlayer.admin), "carl is an admin" + play);
            Play.Do("key Tab tap");
            Play.Do("click Admin Panel");
            Play.Do("click Timescale");
            Play.Do("type Timescale 0.5");
            Play.Do("click Send Timescale");
            Assert.True(Play.Until(() => Time.timeScale == 0.5f), "the server's timescale reaches the clients" + play);

            // Dave is no admin: his timescale request does nothing.
            other.Send("key Tab tap");
            other.Send("click Admin Panel");
            Assert.True(other.Printed("Nothing to click: Admin Panel"), "dave has no admin panel" + play);

            Play.Do("key Tab tap");
            // The row's label: a bot may be called Dave.
            Play.Do("click " + Play.Player("dave").ID + " | dave");
            Play.Do("click Kick");
            Assert.True(other.Shows("Singleplayer"), "dave is back at the title" + play);
            // A kick saves dave's data just as leaving does.
            Assert.True(Play.Until(() => File.Exists(Path.Combine(play.data, "server", "PlayerData", "dave.dat"))), "saved on leaving" + play);
            other.Send("click Multiplayer");
            other.Send("click Localhost");
            other.Send("click Login");
            other.Send("type Username dave");
            other.Send("type Password secret");
            other.Send("click Confirm");
            Assert.True(Play.Until(() => Play.Player("dave")), "a kicked player may come back" + play);
            Play.Do("click " + Play.Player("dave").ID + " | dave");
            Play.Do("click Ban");
            Assert.True(other.Shows("Singleplayer"), "dave is banned" + play);
            other.Send("click Multiplayer");
            other.Send("click Localhost");
            Assert.True(other.Shows("Singleplayer") && File.ReadAllText(Path.Combine(play.data, "server", "Bans.txt")).Contains("127.0.0.1"), "a banned address is refused" + play);
        }
    }
}
