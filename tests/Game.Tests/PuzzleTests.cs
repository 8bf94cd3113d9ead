using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using GameServer;
using Velrolia.CodyCross.DataMapper;
using Velrolia.CodyCross.DataMapper.Repository;
using Velrolia.CodyCross.Domain;
using Velrolia.CodyCross.Domain.Interface;
using Velrolia.CodyCross.Service;
using Velrolia.MiniJSON;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// Puzzle play: the first run's guided puzzle typed, its power-up bought from the server's
	/// stand-in, the whole puzzle finished and saved; and, in this process, the answer rules and the
	/// stored worlds and puzzles they read.
	/// </summary>
	public class PuzzleTests
	{
		static string Key(char letter) => "call PuzzleController.OnKeyBoardKeyClick " + letter;

		/// <summary>
		/// The first run up to its puzzle, and the guided play through: its first answer typed on the
		/// guide's keyboard, its power-up dropped on the slot it points at (10 tokens), the guide closed.
		/// </summary>
		static List<string> GuidedPlay(List<string> answers)
		{
			var commands = new List<string> { "wait 5", "call ModalGdprController.OnBtnAcceptClick", "wait 20", "call JogadaGuiadaController.OnStartJogadaGuiadaTyping" };
			commands.AddRange(answers[0].Select(c => "call JogadaGuiadaController.OnKeyBoardKeyClick " + c));
			commands.AddRange(new[] { "wait 5", "call JogadaGuiadaController.OnPowerupDrop", "wait 3", "call JogadaGuiadaController.OnCompleteJogadaGuiadaClick", "wait 1" });
			return commands;
		}

		/// <summary>
		/// The answers of the first run's puzzle (world 1, group 0, stage 0), row by row, and its main answer.
		/// </summary>
		static (List<string> answers, string main) FirstPuzzle()
		{
			var puzzle = StandInServer.Puzzles[Data.Id("puzzle/en/1/0/0")];
			return (((List<object>)puzzle["Cifras"]).Select(c => (string)((Dictionary<string, object>)c)["RespostaNormalizada"]).ToList(), (string)puzzle["Resposta"]);
		}

		[Fact]
		public void GuidedPuzzleSolvedThroughPuzzleControllerIsSavedAndTheMapShowsItDone()
		{
			using (var run = new GameRun())
			{
				var (answers, main) = FirstPuzzle();
				List<string> commands = GuidedPlay(answers);
				// With these two settings off the cursor steps one slot a key over the whole row, revealed
				// letters included, from the row's first empty slot: one rotation of the answer fills it
				// right, and the solved row's animation swallows the keys left. Three rounds cover the
				// main answer's animation swallowing keys once.
				commands.AddRange(new[] { "call PlayerService.UpdateSkipFilledSlot False", "call PlayerService.UpdateEraseWrongWord False", "call PuzzleController.UpdateSettings" });
				for (int round = 0; round < 3; round++)
				{
					foreach (string answer in answers.Skip(1))
					{
						commands.AddRange(Enumerable.Range(0, answer.Length).SelectMany(r => (answer.Substring(r) + answer.Substring(0, r)).Select(Key)));
						commands.Add("wait 3");
					}
				}
				commands.AddRange(new[] { "wait 10", "screen", "call ModalPuzzleCompleteController.OnContinueClick", "wait 10", "screen" });
				string output = run.Play(commands.ToArray());

				Assert.Contains("[PUZZLE] Finish Puzzle", output);
				Assert.Contains("ModalPuzzleCompleteAnimated(Clone) [ModalPuzzleCompleteController]", output);
				Assert.Contains("Answer \"" + main + "\"", output);
				PlayerState player = run.Player(output);
				Assert.Contains(0, player.Progress.Values.Single().Fases);
				Assert.Contains(player.AchievementCounts.Keys, k => k.StartsWith("achievement.puzzle"));
				// The Map's first stage, in the same cell (no line with a component before it), has its tick.
				Assert.Matches(new Regex("LevelText \"1\\. " + main + "\"[^\\[]*\\sTick\n"), output);
			}
		}

		[Fact]
		public void BackAfterTheOptionsCardIsClosedLeavesThePuzzle()
		{
			using (var run = new GameRun())
			{
				List<string> commands = GuidedPlay(FirstPuzzle().answers);
				commands.AddRange(new[] { "call PuzzleSceneController.OnSettingsClick", "wait 1", "call OptionsMenuController.OnClickClose", "wait 1", "back", "wait 5" });
				string output = run.Play(commands.ToArray());

				Assert.Contains("[SCENE] Start Scene Exit: PuzzleScene", output);
			}
		}

		[Fact]
		public void WrongAnswerIsShownWrongThenErased()
		{
			using (var run = new GameRun())
			{
				string output = run.Play("wait 5", "call ModalGdprController.OnBtnAcceptClick", "wait 20",
					Key('Z'), Key('Z'), Key('Z'), Key('Z'), Key('Z'), "screen", "wait 2", "screen");

				string[] screens = output.Split("cifraContainer").Skip(1).ToArray();
				// Marked wrong: the letters stay while the row's wrong animation holds the input, then go.
				Assert.Matches("^\\s+Cifra\\(Clone\\) \\[CifraController\\](\\s+Slot\\(Clone\\) \\[SlotController, Button\\]\\s+letter \"Z\"){5}", screens[0]);
				Assert.Contains("InputBlocker", screens[0]);
				Assert.Matches("^\\s+Cifra\\(Clone\\) \\[CifraController\\](\\s+Slot\\(Clone\\) \\[SlotController, Button\\]\\s+letter \"\"){5}", screens[1]);
			}
		}

		[Fact]
		public void PowerUpsCostTokensUntilNoneAreLeftAndThenTheOutOfCoinsModalOpens()
		{
			using (var run = new GameRun())
			{
				// The guide's power-up was the first; nine more on the first slot, the puzzle restarted
				// before each, spend the other 90 tokens; the eleventh is refused.
				List<string> answers = FirstPuzzle().answers;
				List<string> commands = GuidedPlay(answers);
				for (int i = 0; i < 10; i++)
				{
					commands.AddRange(new[] { "call PuzzleController.OnRestartClick", "call SlotController.OnPowerUpDrop", "wait 1", i == 0 ? "screen" : "wait 0" });
				}
				string output = run.Play(commands.ToArray());

				// After the first restart and drop, the first slot shows its letter.
				Assert.Matches("^\\s+Cifra\\(Clone\\) \\[CifraController\\]\\s+Slot\\(Clone\\) \\[SlotController, Button\\]\\s+letter \"" + answers[0][0] + "\"", output.Split("cifraContainer")[1]);

				PlayerState player = run.Player(output);
				Assert.Equal(0, player.Coins);
				Assert.Equal(10, player.PowerupsUsed);
				Assert.Equal(10, Regex.Matches(output, @"\[Firebase\] gameplay_show_letter_used").Count);
				// The out-of-coins modal is asked for (its content is the menus' part).
				Assert.Contains("[ALERTMODAL] Build Out of Coins (Puzzle) content modal", output);
			}
		}

		/// <summary>
		/// Stands in for the puzzle's, rows' and slots' controllers: records what the rules report.
		/// </summary>
		sealed class Board : IPuzzleController, ICifraController, ISlotController
		{
			public readonly List<(EstadoDaResposta cifra, EstadoDaResposta main, List<SlotParaPropagar> propagated, bool win)> Fills = new();
			public int Wins, Backspaces, PowerUps;
			public void AplicarPreenchimento(Guid idCifra, int indiceCifra, int indiceSlot, EstadoDaResposta cifra, EstadoDaResposta main,
				List<SlotParaPropagar> propagated, bool win, int nextCifra, int nextSlot) => Fills.Add((cifra, main, propagated, win));
			public void AplicarBackspace() => Backspaces++;
			public void PowerUpUsado(Cifra cifra, int indiceSlot) => PowerUps++;
			public void Vitoria() => Wins++;
			public void Save() { }
			public void UpdateUI() { }
		}

		// Two rows whose main letters spell AO: CAT (main letter A) and OPT (main letter O). CAT's T
		// can only go to OPT's last slot.
		const string PuzzleJson = @"{""Id"":""8d3f1c0e-0000-4000-8000-000000000001"",""Language"":""8d3f1c0e-0000-4000-8000-0000000000aa"",""Resposta"":""AO"",""RespostaNormalizada"":""AO"",""Versao"":1,""Cifras"":[
			{""Cifra"":""8d3f1c0e-0000-4000-8000-000000000011"",""Dica"":""Pet that purrs"",""Resposta"":""Cat"",""RespostaNormalizada"":""CAT"",""IndiceDaRespostaPrincipal"":1,""NeedsRating"":false},
			{""Cifra"":""8d3f1c0e-0000-4000-8000-000000000012"",""Dica"":""Choose"",""Resposta"":""Opt"",""RespostaNormalizada"":""OPT"",""IndiceDaRespostaPrincipal"":0,""NeedsRating"":true}]}";

		static Puzzle NewPuzzle(Board board)
		{
			var puzzle = new Puzzle(Json.DeserializeObject(PuzzleJson));
			// Index 2 propagates one or two slots a letter: never none.
			puzzle.Init(board, new TestePropagacao());
			foreach (Cifra cifra in puzzle.Cifras)
			{
				cifra.Init(board, puzzle);
				cifra.Slots.ForEach(s => s.Init(board, cifra));
			}
			puzzle.SelecionarPrimeiraCifraVazia();
			return puzzle;
		}

		[Fact]
		public void TypedAnswersAreJudgedPropagatedAndTheLastRightOneWins()
		{
			var board = new Board();
			Puzzle puzzle = NewPuzzle(board);

			foreach (char c in "CAX") puzzle.Preencher(c.ToString());
			Assert.Equal(new[] { EstadoDaResposta.NaoPreenchida, EstadoDaResposta.NaoPreenchida, EstadoDaResposta.Incorreta }, board.Fills.Select(f => f.cifra));
			Assert.All(puzzle.Cifras[0].Slots, s => Assert.Equal("", s.LetraPreenchida));
			Assert.Same(puzzle.Cifras[0], puzzle.CifraSelecionada);

			foreach (char c in "CAT") puzzle.Preencher(c.ToString());
			var right = board.Fills.Last();
			Assert.Equal(EstadoDaResposta.Correta, right.cifra);
			Slot target = puzzle.Cifras[1].Slots[2];
			Assert.Equal(new[] { new SlotParaPropagar(puzzle.Cifras[0].Slots[2], target) }, right.propagated);
			Assert.True(target.Validado);
			Assert.Equal("T", target.LetraPreenchida);
			Assert.Same(puzzle.Cifras[1], puzzle.CifraSelecionada);

			// O also completes the main answer; P completes the last row: the win.
			puzzle.Preencher("O");
			Assert.Equal((EstadoDaResposta.NaoPreenchida, EstadoDaResposta.Correta), (board.Fills.Last().cifra, board.Fills.Last().main));
			Assert.Equal(0, board.Wins);
			puzzle.Preencher("P");
			Assert.True(board.Fills.Last().win);
			Assert.Equal(1, board.Wins);
			Assert.True(puzzle.IsCorrect());
			Assert.Null(puzzle.CifraSelecionada);
		}

		[Fact]
		public void PowerUpRevealsAnEmptySlotOnlyAndBackspaceErases()
		{
			var board = new Board();
			Puzzle puzzle = NewPuzzle(board);

			// Backspace on the empty slot after C steps back and erases C too: two erasures.
			puzzle.Preencher("C");
			puzzle.Preencher("");
			Assert.Equal(2, board.Backspaces);
			Assert.Equal("", puzzle.Cifras[0].Slots[0].LetraPreenchida);

			Slot slot = puzzle.Cifras[0].Slots[1];
			Assert.True(puzzle.UsarPowerUp(slot));
			Assert.False(puzzle.UsarPowerUp(slot));
			Assert.Equal(("A", true, 1, 1), (slot.LetraPreenchida, slot.Validado, puzzle.PowerUpsGastos, board.PowerUps));
		}

		[Fact]
		public void ARepeatedTapOnAMainAnswerSlotTogglesTheMainAnswerAndASolvedOneStaysSelected()
		{
			Puzzle puzzle = NewPuzzle(new Board());

			// OPT's O tapped and OPT typed: the selection moves on to CAT's C, no main-answer slot.
			// The same tap again toggles the main answer.
			puzzle.SelecionarSlotComODedo(1, 0);
			foreach (char c in "OPT") puzzle.Preencher(c.ToString());
			Assert.Same(puzzle.Cifras[0], puzzle.CifraSelecionada);
			puzzle.SelecionarSlotComODedo(1, 0);
			Assert.True(puzzle.RespostaPrincipalSelecionada);

			// The first A moves on to CAT's A, the second solves the main answer and the selection goes
			// back to C. The same tap toggles again, then a tap on CAT's solved A, with no main-answer
			// slot left empty.
			puzzle.Preencher("A");
			puzzle.Preencher("A");
			Assert.True(puzzle.RespostaPrincipalCorreta);
			puzzle.SelecionarSlotComODedo(1, 0);
			puzzle.SelecionarSlotComODedo(0, 1);
			Assert.Equal((puzzle.Cifras[0].Slots[1], true), (puzzle.CifraSelecionada.SlotSelecionado, puzzle.RespostaPrincipalSelecionada));
		}

		[Fact]
		public void WorldAndPuzzlesSavedThroughSessionAreReadBackThroughTheRepositories()
		{
			string dir = Path.Combine(Path.GetTempPath(), "puzzle-test-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			Environment.SetEnvironmentVariable("GAME_DATA", dir);
			BaseService.Start();
			Guid language = Guid.Parse("8d3f1c0e-0000-4000-8000-0000000000aa"), p1 = Guid.Parse("8d3f1c0e-0000-4000-8000-000000000001"), p2 = Guid.NewGuid();
			var mundo = new Mundo(Json.DeserializeObject(@"{""Id"":""" + Guid.NewGuid() + @""",""Language"":""" + language + @""",""Numero"":1,""Nome"":""Planet"",""Versao"":3,
				""ShareUrl"":"""",""ShareThumbUrl"":"""",""ShareMessage"":"""",""GruposDeFases"":[
				{""Numero"":1,""Indice"":0,""Fases"":[{""Puzzle"":""" + p1 + @""",""Indice"":0}]},
				{""Numero"":2,""Indice"":1,""Fases"":[{""Puzzle"":""" + p2 + @""",""Indice"":0}]}]}"));
			var first = new Puzzle(Json.DeserializeObject(PuzzleJson)) { RandomBucket = 10 };
			var second = new Puzzle(Json.DeserializeObject(PuzzleJson)) { Id = p2, RandomBucket = 500 };
			using (var session = new Session())
			{
				session.Save(mundo);
				session.SaveAll(new[] { first, second });
			}

			using (var session = new Session())
			{
				Mundo read = new MundoRepository(session).GetMundoByNumeroAndLanguage(1, language);
				Assert.Equal(new[] { p1, p2 }, read.GruposDeFases.Select(g => g.Fases.Single().Puzzle));
				Assert.Null(new MundoRepository(session).GetMundoByNumeroAndLanguage(1, Guid.NewGuid()));
				Assert.True(new MundoRepository(session).ExistsMundoWithPuzzleId(p2));

				var puzzles = new PuzzleRepository(session);
				Puzzle back = puzzles.GetPuzzle(p2);
				Assert.Equal("OPT", back.Cifras[1].RespostaNormalizada);
				Assert.Equal(new[] { "C", "A", "T" }, back.Cifras[0].Slots.Select(s => s.LetraCorreta));
				Assert.True(back.Cifras[1].Slots[0].RespostaPrincipal);
				Assert.True(puzzles.AllPuzzlesHaveRandomBucket());
				Assert.Equal(new[] { p1 }, puzzles.GetPuzzlesIdsBetweenBuckets(0, 100));
				Assert.Equal(new[] { p1, p2 }.OrderBy(g => g), puzzles.GetPuzzlesIdsBetweenBuckets(600, 10).OrderBy(g => g));
			}
		}
	}
}
