/*
 * Tests PosGui2 classes: how MessageData parses messages and reports error codes, how the masked
 * input model checks completion, the log file's line format, and how the shipped config reads into
 * PosGUIModel.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Xml.Serialization;
using DC.PosGui2;
using DC.PosGui2.Models;
using DC.PosGui2.ViewModels;
using Xunit;

namespace ClientApps.Tests
{
    // WPF does not load under Mono: these tests reach only the PosGui2 classes that need none of it.
    public class MessageDataTests
    {
        [Fact]
        public void ParsesLevelControlCaptionAndMessage()
        {
            var data = new MessageData(MessageData.EType.Message);
            // The text splits on the first three '^' into level, control, caption and message. Any
            // later '^' stays in the message, and each ';' becomes a newline.
            Assert.Equal(0, data.Parse("2^14^Оплата^Сумма 100;Продолжить?^да"));
            Assert.Equal(2, data.Level);
            Assert.Equal(14, data.Control);
            Assert.Equal("Оплата", data.Caption);
            Assert.Equal("Сумма 100\nПродолжить?^да", data.Message);
        }

        [Fact]
        public void EmptyFieldsKeepTheirValues()
        {
            var data = new MessageData(MessageData.EType.Info);
            // Empty level and caption fields give 0 and "".
            Assert.Equal(0, data.Parse("^^^;текст"));
            Assert.Equal(0, data.Level);
            Assert.Equal("", data.Caption);
            Assert.Equal("текст", data.Message);
        }

        [Theory]
        [InlineData(null, 1)]
        [InlineData("ab", 1)]
        [InlineData("abc", 2)]
        [InlineData("x^1^c^m", 3)]
        [InlineData("1^2", 4)]
        [InlineData("1^x^c^m", 5)]
        [InlineData("1^2^c", 6)]
        public void BadMessageGivesItsErrorCode(string text, int code)
        {
            Assert.Equal(code, new MessageData(MessageData.EType.Message).Parse(text));
        }

        [Fact]
        public void ListAndEditTakeQueriesOnlyFromAGoodMessage()
        {
            var list = new MessageData(MessageData.EType.List);
            // Queries get the same ';'-to-newline change as the message.
            Assert.Equal(0, list.Parse("1^5^Выбор^Товар", "Молоко;Хлеб"));
            Assert.Equal("Молоко\nХлеб", list.Queries);

            var edit = new MessageData(MessageData.EType.Edit);
            Assert.Equal(2, edit.Parse("bad", "00-00"));
            // A failed message parse leaves Queries unset.
            Assert.Null(edit.Queries);
        }

        [Fact]
        public void ParseOfTheWrongKindIsRefused()
        {
            // A List parse without queries gives 100; a Message parse with queries gives 101.
            Assert.Equal(100, new MessageData(MessageData.EType.List).Parse("1^1^c^m"));
            Assert.Equal(101, new MessageData(MessageData.EType.Message).Parse("1^1^c^m", "a"));
        }
    }

    public class MasketTextBoxModelTests
    {
        [Fact]
        public void RejectedMaskThrows()
        {
            Assert.ThrowsAny<ArgumentException>(() => new MasketTextBoxModel { Mask = "" });
        }

        [Fact]
        public void MaskCompletedOnlyWhenEveryRequiredPlaceIsFilled()
        {
            var box = new MasketTextBoxModel { Mask = "00-00" };
            box.Text = "12";
            // With "12", the last two required digits are still empty.
            Assert.False(box.MaskCompleted);
            box.Text = "12a4";
            // 'a' cannot fill a digit place, so Set fails and the result is false.
            Assert.False(box.MaskCompleted);
            box.Text = "12-34";
            Assert.True(box.MaskCompleted);
        }
    }

    public class PosGui2FileTracerTests
    {
        [Fact]
        public void WritesTimeStampedLinesToTheDailyFile()
        {
            string prefix = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "PosGui2_");
            var tracer = new DC.PosGui2.FileTracer(prefix, ".log", true);
            tracer.WriteLine("Сервер слушает");
            tracer.WriteLine("<adata>{1}</adata>");
            tracer.Close();

            string file = prefix + DateTime.Now.ToString("yyyyMMdd") + ".log";
            string[] lines = File.ReadAllLines(file, Encoding.GetEncoding(1251));
            // This log's stamp starts with a dotted two-digit date.
            Assert.Matches(@"^\d\d\.\d\d\.\d\d \d\d:\d\d:\d\d\.\d{3} Сервер слушает\tID" + Thread.CurrentThread.ManagedThreadId + "$", lines[0]);
            // Braces are written as they are, so the message is not used as a format string.
            Assert.EndsWith(" <adata>{1}</adata>\tID" + Thread.CurrentThread.ManagedThreadId, lines[1]);
        }
    }

    public class PosGui2ConfigTests
    {
        [Fact]
        public void ShippedConfigReadsIntoTheModel()
        {
            // PosGui2.xml must be copied to the test output folder.
            string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PosGui2.xml");
            using (var stream = File.OpenRead(file))
            {
                var config = (PosGUIModel)new XmlSerializer(typeof(PosGUIModel)).Deserialize(stream);
                Assert.Equal("127.0.0.1:20002", config.Listen);
                Assert.Equal(1251, config.CodePage);
                // The check only needs a positive timeout, not a fixed one.
                Assert.True(config.ReadTimeoutms > 0);
                Assert.True(config.AutoSize);
            }
        }
    }
}
