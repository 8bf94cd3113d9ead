/*
 * Keeps a local database of worlds (Mundo), world summaries, countdowns, world assets, packs, pack
 * progress and puzzles in step with the server, and answers local lookups from it. Each network
 * method builds a WWWForm, usually with the player token, language, country and device puzzle
 * difficulty, and sends it through the base class Post. Its response lambda reads the records,
 * saves them through a short-lived Session, using a Transaction when several records must commit
 * together, and then invokes the caller's callback. When there is no internet, or the response is
 * null or not Ok, callbacks get the locally stored values instead. Pack completion is written
 * locally first and then posted; offline or failed posts are queued as ScheduledCompletarPackFase
 * records, which TrackearCompletarPackFasesAgendados replays later.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velrolia.CodyCross.Domain;
using UnityEngine;
using Velrolia.CodyCross.DataMapper;
using Velrolia.CodyCross.DataMapper.Repository;
using Velrolia.CodyCross.Model;
using Velrolia.CodyCross.Util.Cryptography;
using Velrolia.CodyCross.Util.Network;
using Velrolia.MiniJSON;
using LiteDB;
using UniRx;

namespace Velrolia.CodyCross.Service
{
	/// <summary>
	/// Each database access opens its own Session in a using block, so no Session is held between
	/// calls, and every public method is static.
	/// </summary>
	class PuzzleService : BaseService
	{
		private static string PUZZLE_CONTROLLER = "Puzzle";
		private static string PACK_CONTROLLER = "Pack";

		/// <summary>
		/// These interpolations read PUZZLE_CONTROLLER and PACK_CONTROLLER during static
		/// initialization, which runs in textual order, so the controller names must stay declared
		/// above the actions. For example, "Puzzle" gives "Puzzle/Get".
		/// </summary>
		private static string ACTION_UPDATE_PUZZLE = $"{PUZZLE_CONTROLLER}/Get";
		private static string ACTION_UPDATE_PACK_PUZZLE = $"{PUZZLE_CONTROLLER}/GetPackPuzzle";
		private static string ACTION_MUNDO_RESUMO = $"{PUZZLE_CONTROLLER}/MundoResumo";
		private static string ACTION_GET_MUNDO = $"{PUZZLE_CONTROLLER}/GetMundo";
		private static string ACTION_RATE_CIFRA = $"{PUZZLE_CONTROLLER}/RateCifra";

		private static string ACTION_GET_PACK_COLLECTIONS = $"{PACK_CONTROLLER}/Collections";
		private static string ACTION_GET_PACK = $"{PACK_CONTROLLER}/Pack";
		private static string ACTION_COMPLETAR_PACK_FASES = $"{PACK_CONTROLLER}/CompletarPackFases";
		private static string ACTION_GET_MODAL_NOVOS_PACKS = $"{PACK_CONTROLLER}/ModalNovosPacks";

		private static Action<Response> callback;

		public PuzzleService() : base()
		{
		}
		
		/// <summary>
		/// The result is whatever PuzzleRepository.GetPuzzle returns for the id; CarregarMundo and
		/// CarregarPack test it for null before use.
		/// </summary>
		public static Puzzle GetPuzzle(Guid id)
		{
			Puzzle puzzle;
			using (Session session = new Session())
			{
				PuzzleRepository repository = new PuzzleRepository(session);
				puzzle = repository.GetPuzzle(id);
			}
			return puzzle;
		}

		/// <summary>
		/// Refreshes one world puzzle from the server. The callback is invoked on every path with
		/// either the original puzzle or the server copy: offline, on a null or failed response,
		/// and after the update logic.
		/// </summary>
		public static void UpdatePuzzle(Puzzle puzzle, Mundo Mundo, int grupo, int fase, Action<Puzzle> callback)
		{
			// Offline, the caller gets the unchanged local puzzle at once and no request is made.
			if (!InternetService.Instance.HasInternet())
			{
				callback(puzzle);
				return;
			}
			
			// Pre-build request parameters.
			Player player = PlayerService.GetPlayer();
			Language language = LanguageService.GetLanguage();
			Country country = CountryService.GetCountry();
			Device device = PlayerService.GetDevice();

			WWWForm form = new WWWForm();
			form.AddField("token", player.Token);
			form.AddField("lang", language.Id);
			form.AddField("mundo", Mundo.Numero);
			form.AddField("grupo", grupo);
			form.AddField("fase", fase);
			form.AddField("country", country.CountryCode);
			// The difficulty enum is sent as its integer value, so the server receives a number
			// rather than a name.
			form.AddField("dificuldadeDoPuzzle", (int) device.PuzzleDifficulty);

			
			Post(ACTION_UPDATE_PUZZLE, form, response =>
			{
				if (response != null && response.Ok)
				{
					// Only record 0 of the response is read, and it becomes the candidate
					// replacement.
					Puzzle serverPuzzle = new Puzzle(DeserializeRecord(response, 0));

					// Puzzle not from the workbook, meaning the player is probably an old player (Before puzzle workbook). Force update level.
					if (!serverPuzzle.Id.Equals(puzzle.Id))
					{
						puzzle = serverPuzzle;
						// grupo and fase index the world's lists directly, so they must be valid
						// positions. The world and the new puzzle are saved in one transaction so
						// that the repointed level and its puzzle are stored together.
						Mundo.GruposDeFases[grupo].Fases[fase].AlterarPuzzle(serverPuzzle);
						using (Session session = new Session())
						{
							using (Transaction transaction = session.BeginTransaction())
							{
								session.Save(serverPuzzle);
								session.Save(Mundo);
								transaction.Commit();
							}
						}
					}
					// Default case.
					else
					{
						// New version exists for puzzle. Update local puzzle.
						if (serverPuzzle.Versao > puzzle.Versao)
						{
							puzzle = serverPuzzle;
							using (Session session = new Session())
							{
								session.Save(puzzle);
							}
						}
						// Puzzle has a score of 0%. 
						else if (puzzle.EmBranco())
						{
							puzzle = serverPuzzle;
							using (Session session = new Session())
							{
								session.Save(puzzle);
							}
						}
						// Puzzle has a score of 100%.
						else if (puzzle.IsCorrect())
						{
							puzzle = serverPuzzle;
							// Only the replacement for a puzzle that IsCorrect gets PreencherTudo
							// before saving; the blank and newer-version cases save the server
							// copy as received.
							puzzle.PreencherTudo();
							using (Session session = new Session())
							{
								session.Save(puzzle);
							}
						}
					}

					callback(puzzle);
				}
				else
				{
					callback(puzzle);
				}
			});
		}
		
		/// <summary>
		/// Follows the same decision flow as UpdatePuzzle, but the request names the pack id and
		/// pack level. When the server returns a different puzzle id, pack.Fases[fase] is repointed
		/// and the pack is saved along with the puzzle.
		/// </summary>
		public static void UpdatePackPuzzle(Puzzle puzzle, Pack pack, int fase, Action<Puzzle> callback)
		{
			if (!InternetService.Instance.HasInternet())
			{
				callback(puzzle);
				return;
			}
			
			// Pre-build request parameters.
			Player player = PlayerService.GetPlayer();
			Language language = LanguageService.GetLanguage();
			Country country = CountryService.GetCountry();
			Device device = PlayerService.GetDevice();

			WWWForm form = new WWWForm();
			form.AddField("token", player.Token);
			form.AddField("lang", language.Id);
			form.AddField("country", country.CountryCode);
			form.AddField("pack", pack.Id);
			form.AddField("fase", fase);
			form.AddField("dificuldadeDoPuzzle", (int) device.PuzzleDifficulty);

			
			Post(ACTION_UPDATE_PACK_PUZZLE, form, response =>
			{
				if (response != null && response.Ok)
				{
					Puzzle serverPuzzle = new Puzzle(DeserializeRecord(response, 0));

					// Puzzle not from the workbook, meaning the player is probably an old player (Before puzzle workbook). Force update level.
					if (!serverPuzzle.Id.Equals(puzzle.Id))
					{
						puzzle = serverPuzzle;
						// fase indexes pack.Fases directly, so it must be a valid position in the
						// pack.
						pack.Fases[fase].AlterarPuzzle(serverPuzzle);
						using (Session session = new Session())
						{
							using (Transaction transaction = session.BeginTransaction())
							{
								session.Save(serverPuzzle);
								session.Save(pack);
								transaction.Commit();
							}
						}
					}
					// Default case.
					else
					{
						// New version exists for puzzle. Update local puzzle.
						if (serverPuzzle.Versao > puzzle.Versao)
						{
							puzzle = serverPuzzle;
							using (Session session = new Session())
							{
								session.Save(puzzle);
							}
						}
						// Puzzle has a score of 0%. 
						else if (puzzle.EmBranco())
						{
							puzzle = serverPuzzle;
							using (Session session = new Session())
							{
								session.Save(puzzle);
							}
						}
						// Puzzle has a score of 100%.
						else if (puzzle.IsCorrect())
						{
							puzzle = serverPuzzle;
							puzzle.PreencherTudo();
							using (Session session = new Session())
							{
								session.Save(puzzle);
							}
						}
					}

					callback(puzzle);
				}
				else
				{
					callback(puzzle);
				}
			});
		}

		/// <summary>
		/// Writes one puzzle through its own Session, with no transaction.
		/// </summary>
		public static void Save(Puzzle puzzle)
		{
			using (Session session = new Session())
			{
				session.Save(puzzle);
			}
		}

		/// <summary>
		/// Sends a rating and ignores the response entirely, so nothing is stored locally and there
		/// is no internet check. puzzleName takes precedence. The pack fields are sent only when
		/// pack is non-empty and packFase is not -1; for example, a set pack with packFase -1 sends
		/// neither.
		/// </summary>
		public static void RateCifra(Guid id, string dica, bool fun, string puzzleName = "", Guid pack = new Guid(), int packFase = -1)
		{
			// Pre-build request parameters.
			Player player = PlayerService.GetPlayer();
			Language language = LanguageService.GetLanguage();
			Country country = CountryService.GetCountry();

			WWWForm form = new WWWForm();
			form.AddField("token", player.Token);
			form.AddField("country", country.CountryCode);
			form.AddField("cifra", id);
			form.AddField("dica", dica);
			// bool.ToString sends "True" or "False".
			form.AddField("fun", fun.ToString());

			if (!string.IsNullOrEmpty(puzzleName))
			{
				form.AddField("puzzleName", puzzleName);
			}
			else if (pack != Guid.Empty && packFase != -1)
			{
				form.AddField("pack", pack);
				form.AddField("packFase", packFase);
			}

			Post(ACTION_RATE_CIFRA, form, response => { });
		}

		public static void DebugResetMundoAssetsVersion()
		{
			
		}

		/// <summary>
		/// Downloads the world summaries, countdowns and assets and saves all three lists in one
		/// transaction. It then records the update in UserDefaultsService and reports true; a null
		/// or failed response reports false. callback may be null.
		/// </summary>
		public static void UpdateMundosResumo(Action<bool> callback = null)
		{
			// A null form is passed, so no token or language is sent with this request.
			Post(ACTION_MUNDO_RESUMO, null, response =>
			{
				if (response != null && response.Ok)
				{
					Dictionary<string, object> record = ParseRecord(response, 0);

					// Each key is read with the dictionary indexer, so a missing "MundosResumos",
					// "Countdowns" or "MundosAssets" throws inside the response lambda and the
					// callback is not invoked.
					List<MundoResumo> mundosResumos = ((IEnumerable<object>) record["MundosResumos"].AsList())
						.Select(x => new MundoResumo(x.AsDictionary())).ToList();
					
					List<MundoCountdown> countdowns = ((IEnumerable<object>) record["Countdowns"].AsList())
						.Select(x => new MundoCountdown(x.AsDictionary(), Application.version)).ToList();
					
					List<MundoAsset> mundosAssets = ((IEnumerable<object>) record["MundosAssets"].AsList())
						.Select(x => new MundoAsset(x.AsDictionary())).ToList();
					
					using (Session session = new Session())
					{
						using (Transaction transaction = session.BeginTransaction())
						{
							foreach (MundoResumo mundoResumo in mundosResumos)
							{
								session.Save(mundoResumo);
							}

							foreach (MundoCountdown countdown in countdowns)
							{
								session.Save(countdown);
							}

							foreach (MundoAsset mundoAsset in mundosAssets)
							{
								session.Save(mundoAsset);
							}
							
							transaction.Commit();
						}
						
						// After the commit, every stored summary is read back to detect ids that
						// occur more than once.
						var requestedMundoResumoRepository = new MundoResumoRepository(session);
						var results = requestedMundoResumoRepository.FindAll();

						try
						{
							foreach (MundoResumo mundoResumo in results)
							{
								var resultId = mundoResumo.Id;
								
								// Each summary's id is counted across all results, and the first
								// duplicate raises one custom event before the loop stops.
								// Example: ids A, B, A give a count of 2 at the first A, one
								// event, then break.
								if (results.Count(mr => (mr.Id == resultId)) > 1)
								{
									AnalyticsService.CrashlyticsCustomEvent("db_mundo_resumo_dup_id");
									break;
								}
							}	
						}
						catch (Exception exception)
						{
							AnalyticsService.CrashlyticsCrash(exception);						
						}
					}

					// Runs only on success; CheckMundosResumos reads this value back.
					UserDefaultsService.SetLastUpdateVersionForMundosResumos();
					callback?.Invoke(true);
				}
				else
				{
					callback?.Invoke(false);
				}
			});
		}

		/// <summary>
		/// Looks up the summary for the given world number in the current language; the result is
		/// null when none is stored.
		/// </summary>
		public static MundoResumo GetMundoResumoLocal(int numeroDoMundo)
		{
			Language language = LanguageService.GetLanguage();

			MundoResumo mundoResumoLocal = null;

			using (Session session = new Session())
			{
				MundoResumoRepository mundoResumoRepository = new MundoResumoRepository(session);
				mundoResumoLocal = mundoResumoRepository.GetMundoResumoByNumeroAndLanguage(numeroDoMundo, language.Id);
			}

			return mundoResumoLocal;
		}
		
		/// <summary>
		/// Looks up the stored world for the number in the current language; the result can be
		/// null.
		/// </summary>
		public static Mundo GetMundoLocal(int numeroDoMundo)
		{
			Language language = LanguageService.GetLanguage();

			Mundo mundoLocal;

			using (Session session = new Session())
			{
				MundoRepository mundoRepository = new MundoRepository(session);
				mundoLocal = mundoRepository.GetMundoByNumeroAndLanguage(numeroDoMundo, language.Id);
			}

			return mundoLocal;
		}

		public static void DeleteMundoResumoByLanguage(Language language)
		{
			using (Session session = new Session())
			{
				MundoResumoRepository mundoResumoRepository = new MundoResumoRepository(session);
				mundoResumoRepository.DeleteMundoResumoByLanguage(language.Id);
			}
		}
		
		public static void DeleteMundoLocalByNumeroAndLanguage(int numeroMundoLocal, Language language)
		{
			using (Session session = new Session())
			{
				MundoRepository mundoRepository = new MundoRepository(session);
				mundoRepository.DeleteMundoByNumeroAndLanguage(numeroMundoLocal, language.Id);
			}
		}

		/// <summary>
		/// Returns a world through callback, preferring the stored copy when it is current and
		/// otherwise downloading it. downloadProgressCallback gets 0 before the request, 0.5 once
		/// the response is Ok, and 1.0 at the end or on failure.
		/// </summary>
		public static void CarregarMundo(int numeroDoMundo, Action<Mundo> callback, 
			Action<float> downloadProgressCallback = null)
		{
			Language language = LanguageService.GetLanguage();

			Mundo mundoLocal = new Mundo();
			MundoResumo mundoResumo = new MundoResumo();

			// The periodic orphan-puzzle cleanup runs before the world is read, and its next run
			// time is only reset after it returns.
			if (UserDefaultsService.ShouldDeletePuzzlesWithoutFase())
			{
				ApagarPuzzlesSemFase();

				UserDefaultsService.SetTimeForDeletePuzzlesWithoutFase();
			}
			
			using (Session session = new Session())
			{
				MundoRepository mundoRepository = new MundoRepository(session);
				MundoResumoRepository mundoResumoRepository = new MundoResumoRepository(session);

				mundoLocal = mundoRepository.GetMundoByNumeroAndLanguage(numeroDoMundo, language.Id);
				mundoResumo = mundoResumoRepository.GetMundoResumoByNumeroAndLanguage(numeroDoMundo, language.Id);
			}

			// The stored world is used only when both the world and its summary exist and the
			// summary's Versao is not higher. Example: summary 5 and local 5 return at once;
			// summary 6 downloads; a missing summary or world also downloads.
			if (mundoLocal != null && mundoResumo != null && mundoResumo.Versao <= mundoLocal.Versao)
			{
				callback(mundoLocal);
				return;
			}
			
			downloadProgressCallback?.Invoke(0.0f);
			
			Country country = CountryService.GetCountry();

			WWWForm form = new WWWForm();
			Player player = PlayerService.GetPlayer();
			Device device = PlayerService.GetDevice();
			form.AddField("token", player.Token);
			form.AddField("lang", language.Id);
			form.AddField("mundo", numeroDoMundo);
			form.AddField("country", country.CountryCode);
			form.AddField("dificuldadeDoPuzzle", (int) device.PuzzleDifficulty);
			
			// Set inside the background work and read only by the crash log in the error handler.
			bool progressIsCurrentWorld = false;
			
			Post(ACTION_GET_MUNDO, form, response =>
			{
				if(response != null && response.Ok)
				{
					downloadProgressCallback?.Invoke(0.5f);
					
					// The decryption, parsing and saving run in Observable.Start, off the main
					// thread. ObserveOnMainThread returns the resulting world to the main thread
					// before the callbacks run.
					Observable.Start(() =>
					{
						Dictionary<string, object> responseDictionary = DeserializeRecord(response, 0);

						Mundo mundoServer = new Mundo(responseDictionary);
						MundoResumo mundoResumoServer = new MundoResumo(responseDictionary);
						
						// Record 1 is an encrypted string. After Crypto.Decrypt it is parsed with
						// MiniJSON into the world's list of puzzles.
						List<Puzzle> serverPuzzles = ((IEnumerable<object>) Json.Deserialize(Crypto.Decrypt(response.Records[1].AsString())).AsList())
                                                		.Select(p => new Puzzle(p.AsDictionary()))
                                                		.ToList();
						
						// A server world older than the local one leaves everything stored
						// untouched, and neither the summary nor any puzzle is saved.
						if (mundoLocal != null && mundoServer.Versao < mundoLocal.Versao)
						{
							return mundoLocal;
						}

						if (mundoLocal != null)
						{
							// In-progress puzzles are protected only in the group the player's
							// progress points at in this world. Local puzzles that are partly
							// solved are dropped from the download so their answers survive. Blank
							// or solved ones are overwritten.
							Progresso progresso = PlayerService.CarregarProgressoLocal(language.Id);
							if (progresso.Mundo == mundoServer.Numero)
							{
								progressIsCurrentWorld = true;
								// progresso.GrupoDeFases indexes the local world's groups, so it
								// must exist in mundoLocal.
								foreach (Fase fase in mundoLocal.GruposDeFases[progresso.GrupoDeFases].Fases)
								{
									Puzzle puzzleLocal = GetPuzzle(fase.Puzzle);
										
									if (puzzleLocal != null && !puzzleLocal.EmBranco() && !puzzleLocal.IsCorrect())
									{
										serverPuzzles.RemoveAll(p => p.Id.Equals(puzzleLocal.Id));
									}
								}
							}
						}

						// The world, its summary and the remaining puzzles commit together, so the
						// summary's version never runs ahead of the stored world.
						using (Session session = new Session())
						{
							using (Transaction transaction = session.BeginTransaction())
							{
								session.Save(mundoServer);
								session.Save(mundoResumoServer);
								
								foreach (Puzzle serverPuzzle in serverPuzzles)
								{
									session.Save(serverPuzzle);
								}
								
								transaction.Commit();	
							}
						}

						return mundoServer;
					}).ObserveOnMainThread().Subscribe(
						mundo =>
						{
							downloadProgressCallback?.Invoke(1.0f);
							
							callback(mundo);
						},
						exception =>
						{
							AnalyticsService.CrashlyticsLog("[OBSERVABLE EXCEPTION] Something went wrong in the PuzzleService CarregarMundo observable.");
							AnalyticsService.CrashlyticsLog(
								$"[OBSERVABLE EXCEPTION]  - World: {numeroDoMundo}; callback not null? {callback != null}; downloadProgressCallback not null? {downloadProgressCallback != null}");

							AnalyticsService.CrashlyticsLog(
								$"[OBSERVABLE EXCEPTION]  - mundoLocal null?: {mundoLocal == null }; (progresso.Mundo == mundo.Numero)? {progressIsCurrentWorld}");
							AnalyticsService.CrashlyticsCrash(exception);
						});
				}
				else
				{
					// A null or failed response falls back to mundoLocal, which is null when
					// nothing was stored. FixGetPrimeiroMundo relies on that null.
					downloadProgressCallback?.Invoke(1.0f);
					
					callback(mundoLocal);
				}
			});
		}

		/// <summary>
		/// Deletes stored puzzles that no world level or pack level references, checking only one
		/// random bucket window per run. Example: a draw of 9950 checks buckets 9950 to 10050, and
		/// a draw of -50 checks -50 to 50.
		/// </summary>
		public static void ApagarPuzzlesSemFase()
		{
			// "Generate" a random number to delete puzzles.
			//
			// Since we can't predict how many puzzles have a randomBucket
			// between 0 and 10000, we "shift" this number between -50 and 10000
			// and then search for puzzles between this shifted number and
			// this shifted number + 100.
			//
			// This is needed to make sure that any group of players delete more puzzles.
			int randomBucket = new System.Random().Next(-50, 10000);
			int nextRandomBucket = randomBucket + 100;
			
			using (Session session = new Session())
			{
				var puzzleRepository = new PuzzleRepository(session);

				// If there's any puzzle without a bucket, generate it and save.
				if (!puzzleRepository.AllPuzzlesHaveRandomBucket())
				{
					IEnumerable<Puzzle> noRandomBucketsPuzzles = puzzleRepository.GetPuzzlesWithoutRandomBuckets();

					foreach (Puzzle puzzle in noRandomBucketsPuzzles)
					{
						puzzle.GenerateRandomBucket();
					}
					session.SaveAll(noRandomBucketsPuzzles);
				}

				// Materialized as a list because ids are removed from it while the worlds and
				// packs are scanned.
				var puzzlesIds = puzzleRepository.GetPuzzlesIdsBetweenBuckets(randomBucket, nextRandomBucket).ToList();

				if (puzzlesIds.Count() == 0)
				{
					return;
				}

				var worldRepository = new MundoRepository(session);

				IEnumerable<Mundo> allWorlds = worldRepository.FindAll();

				// Ids used by any world level are removed. Each early return below skips loading
				// further data once every candidate has proved to be in use.
				foreach (Mundo world in allWorlds)
				{
					foreach (GrupoDeFases puzzleLevelGroup in world.GruposDeFases)
					{
						foreach (Fase puzzleLevel in puzzleLevelGroup.Fases)
						{
							if (puzzlesIds.Contains(puzzleLevel.Puzzle))
							{
								puzzlesIds.Remove(puzzleLevel.Puzzle);
							}
						}
					}
				}

				if (puzzlesIds.Count() == 0)
				{
					return;
				}

				var packRepository = new PackRepository(session);

				List<Pack> packs = packRepository.FindAll();

				// Ids used by any pack level are removed as well; only ids referenced by neither
				// worlds nor packs remain.
				foreach (Pack pack in packs)
				{
					foreach (PackFase packFase in pack.Fases)
					{
						if (puzzlesIds.Contains(packFase.Puzzle))
						{
							puzzlesIds.Remove(packFase.Puzzle);
						}
					}
				}

				if (puzzlesIds.Count() == 0)
				{
					return;
				}
				
				foreach(Guid unusedPuzzleId in puzzlesIds)
				{
					// Each remaining puzzle is deleted by id, one at a time, without a
					// transaction.
					session.Delete<Puzzle>(unusedPuzzleId);
				}
			}
		}

		/// <summary>
		/// Returns the stored countdown for the current language, or null.
		/// </summary>
		public static MundoCountdown GetMundoCountdown()
		{
			Language lang = LanguageService.GetLanguage();
			MundoCountdown countdown = null;
			using (Session session = new Session())
			{
				MundoCountdownRepository mundoCountdownRepository = new MundoCountdownRepository(session);
				countdown = mundoCountdownRepository.GetMundoCountdown(lang.Id);
			}

			return countdown;
		}

		/// <summary>
		/// True only when a countdown exists for the language, NovosMundos is set, and its
		/// CurrentVersion equals the running app version. Example: stored "1.2" with running "1.3"
		/// gives false.
		/// </summary>
		public static bool MundosNovos()
		{
			Language lang = LanguageService.GetLanguage();
			bool result = false;
            
			using (Session session = new Session())
			{
				MundoCountdownRepository mundoCountdownRepository = new MundoCountdownRepository(session);
				MundoCountdown countdown = mundoCountdownRepository.GetMundoCountdown(lang.Id);

				if (countdown != null)
				{
					result = countdown.NovosMundos && countdown.CurrentVersion.Equals(Application.version);
				}
			}

			return result;
		}

		/// <summary>
		/// Never returns null; a world with no stored asset gets a new empty MundoAsset.
		/// </summary>
		public static MundoAsset GetMundoAsset(int numeroDoMundo)
		{
			MundoAsset mundoAsset;
            
			using (Session session = new Session())
			{
				MundoAssetRepository mundoAssetRepository = new MundoAssetRepository(session);
				mundoAsset = mundoAssetRepository.GetMundoAsset(numeroDoMundo);

				if (mundoAsset == null)
				{
					mundoAsset = new MundoAsset();
				}
			}
			
			return mundoAsset;
		}

		/// <summary>
		/// Fetches the new-packs modal for the current language. The server copy is saved only when
		/// no local one exists or its Versao is higher; before saving it is marked with
		/// Alterar(true). A response with no records is ignored, and nothing is done without a
		/// language.
		/// </summary>
		public static void CarregarModalNovosPacks()
		{
			Language lang = LanguageService.GetLanguage();
			if (lang == null)
			{
				return;
			}

			WWWForm form = new WWWForm();
			form.AddField("lang", lang.Id);
			
			Post(ACTION_GET_MODAL_NOVOS_PACKS, form, response =>
			{
				if(response != null && response.Ok)
				{
					if(response.Records.Count <= 0)
					{
						return;
					}
					
					ModalNovosPacks modalNovosPacks = new ModalNovosPacks(ParseRecord(response, 0));
					
					using (Session session = new Session())
					{
						ModalNovosPacksRepository modalRepository = new ModalNovosPacksRepository(session);
						ModalNovosPacks localModal = modalRepository.GetByLanguage(lang.Id);

						// Example: local Versao 2 and server Versao 3 give a new modal; two equal
						// versions keep the local record, including its shown state.
						bool isNewModal = false;
						if (localModal != null)
						{
							isNewModal = localModal.Versao < modalNovosPacks.Versao;
						}
						else
						{
							isNewModal = true;
						}
						
						if (isNewModal)
						{
							modalNovosPacks.Alterar(true);
							session.Save(modalNovosPacks);
						}
					}
					
					// Icons are prefetched according to the downloaded modal's Nova flag, even
					// when that modal was not saved.
					if (modalNovosPacks != null && modalNovosPacks.Nova)
					{
						CarregarIconesModalNovosPacks(modalNovosPacks);
					}
				}
			});
		}

		public static void DeleteAllModalNovosPacks()
		{
			DeleteAll<ModalNovosPacks>();
		}
		
		/// <summary>
		/// Each pack icon is requested under its Icone value, with a file name made from Icone plus
		/// a suffix chosen by whether the device is a tablet.
		/// </summary>
		public static void CarregarIconesModalNovosPacks(ModalNovosPacks modal)
		{
			string iconAppendix = !Velrolia.CodyCross.Util.Device.Device.IsTablet ? "@2x.png" : "@2x~ipad.png";
			
			foreach (ModalNovosPacksPack modalPack in modal.Packs)
			{
				ImageDownloadService.LoadImage(modalPack.Icone, $"{modalPack.Icone}{iconAppendix}", null);
			}
		}
		
		/// <summary>
		/// Gate checks run in order: paid packs available, a language, a stored modal, Nova set,
		/// exactly 2 or 3 packs, and every icon cached. Example: 4 packs gives false.
		/// </summary>
		public static bool ShouldShowModalNovosPacks()
		{
			if(!LanguageService.PacksPagosDisponiveisComGrupoAB())
			{
				return false;
			}

			Language lang = LanguageService.GetLanguage();
			if (lang == null)
			{
				return false;
			}

			ModalNovosPacks modalNovosPacks = null;
			using (Session session = new Session())
			{
				ModalNovosPacksRepository modalRepository = new ModalNovosPacksRepository(session);
				modalNovosPacks = modalRepository.GetByLanguage(lang.Id);
			}

			if (modalNovosPacks == null)
			{
				return false;
			}

			if (!modalNovosPacks.Nova)
			{
				return false;
			}

			if(modalNovosPacks.Packs.Count != 2 && modalNovosPacks.Packs.Count != 3)
			{
				return false;
			}
			
			foreach(ModalNovosPacksPack novoPack in modalNovosPacks.Packs)
			{
				// A missing icon starts the downloads and returns false, so a later call can pass
				// once the icons are cached.
				if (!ImageDownloadService.KeyInCache(novoPack.Icone))
				{
					CarregarIconesModalNovosPacks(modalNovosPacks);
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Reads the stored modal and marks it with Alterar(false) in the same Session before
		/// returning it. The result is null without a language or a stored modal.
		/// </summary>
		public static ModalNovosPacks ShowModalNovosPacks()
		{
			ModalNovosPacks modalNovosPacks = null;

			Language lang = LanguageService.GetLanguage();
			if (lang == null)
			{
				return modalNovosPacks;
			}

			using (Session session = new Session())
			{
				ModalNovosPacksRepository modalRepository = new ModalNovosPacksRepository(session);
				modalNovosPacks = modalRepository.GetByLanguage(lang.Id);

				if (modalNovosPacks != null)
				{
					modalNovosPacks.Alterar(false);
					session.Save(modalNovosPacks);	
				}
			}

			return modalNovosPacks;
		}

		/// <summary>
		/// Local collections and progress are read first and serve as the result when offline or
		/// when the request fails. On success the server lists are stored and passed to callback.
		/// </summary>
		public static void CarregarPackCollections(Action<List<PackCollection>, List<PackProgresso>> callback)
		{
			Language lang = LanguageService.GetLanguage();

			List<PackCollection> packCollectionsLocal = new List<PackCollection>();
			List<PackProgresso> packProgressosLocal = new List<PackProgresso>();
			
			using (Session session = new Session())
			{
				PackCollectionRepository packCollectionRepository = new PackCollectionRepository(session);
				packCollectionsLocal = packCollectionRepository.FindAll().ToList();

				PackProgressoRepository packProgressoRepository = new PackProgressoRepository(session);
				packProgressosLocal = packProgressoRepository.FindAll().ToList();
			}

			if (!InternetService.Instance.HasInternet())
			{
				callback(packCollectionsLocal, packProgressosLocal);
				return;
			}
			
			Country country = CountryService.GetCountry();
			Player player = PlayerService.GetPlayer();
			
			WWWForm form = new WWWForm();
			form.AddField("token", player.Token);
			form.AddField("lang", lang.Id);
			form.AddField("country", country.CountryCode);
			
			Post(ACTION_GET_PACK_COLLECTIONS, form, response =>
			{
				if(response != null && response.Ok)
				{
					Dictionary<string, object> record = ParseRecord(response, 0);
					
					List<PackCollection> collections = new List<PackCollection>();
					List<PackProgresso> progressos = new List<PackProgresso>();

					foreach (object collection in record["Collections"].AsList())
					{
						collections.Add(new PackCollection(collection.AsDictionary()));
					}
					
					foreach (object progresso in record["Progressos"].AsList())
					{
						progressos.Add(new PackProgresso(progresso.AsDictionary()));
					}

					using (Session session = new Session())
					{
						// Collections are replaced wholesale, so ones the server no longer sends
						// vanish locally. Progress records are merged one by one through
						// SincronizarPackProgresso.
						session.DeleteAll<PackCollection>();

						using (Transaction transaction = session.BeginTransaction())
						{
							session.SaveAll(collections);

							foreach (PackProgresso progresso in progressos)
							{
								SincronizarPackProgresso(session, progresso);
							}

							try
							{
								transaction.Commit();
							}
							catch (TransactionCancelledException exception)
							{
								throw exception;
							}
						}
					}
					
					callback(collections, progressos);
				}
				else
				{
					callback(packCollectionsLocal, packProgressosLocal);
				}
			});
		}
		
		/// <summary>
		/// Loads a pack and its progress, with the local values read first as the fallback. Either
		/// fallback value can be null when nothing is stored.
		/// </summary>
		public static void CarregarPack(Guid packId, Action<Pack, PackProgresso> callback)
		{
			Pack packLocal = new Pack();
			PackProgresso packProgressoLocal = new PackProgresso();

			using (Session session = new Session())
			{
				PackRepository packRepository = new PackRepository(session);
				packLocal = packRepository.GetPack(packId);

				PackProgressoRepository packProgressoRepository = new PackProgressoRepository(session);
				packProgressoLocal = packProgressoRepository.GetPackProgresso(packId);
			}

			if (!InternetService.Instance.HasInternet())
			{
				callback(packLocal, packProgressoLocal);
				return;
			}
			
			Country country = CountryService.GetCountry();
			Player player = PlayerService.GetPlayer();

			WWWForm form = new WWWForm();
			form.AddField("token", player.Token);
			form.AddField("pack", packId);
			form.AddField("country", country.CountryCode);

			Post(ACTION_GET_PACK, form, response =>
			{
				if(response != null && response.Ok)
				{
					Dictionary<string, object> record = DeserializeRecord(response, 0);
					
					Pack pack = new Pack(record["Pack"].AsDictionary());
					PackProgresso progresso = new PackProgresso(record["Progresso"].AsDictionary());
					List<Puzzle> puzzles = new List<Puzzle>();

					if (packLocal != null)
					{
						// The local LastInteractionTime is carried over so the download does not
						// reset the recency that ListNowPlayingPacks sorts on.
						pack.LastInteractionTime = packLocal.LastInteractionTime;
					}

					foreach (object p in record["Puzzles"].AsList())
					{
						Puzzle puzzleServer = new Puzzle(p.AsDictionary());

						Puzzle puzzleLocal = GetPuzzle(puzzleServer.Id);
						
						// Same rule as CarregarMundo, applied to every puzzle in the pack: a local
						// puzzle that is partly solved is not overwritten, while blank, solved or
						// new ones are saved.
						if (puzzleLocal != null)
						{
							if (!puzzleLocal.EmBranco() && !puzzleLocal.IsCorrect())
							{
								continue;
							}
						}
						
						puzzles.Add(puzzleServer);
					}

					using (Session session = new Session())
					{
						using (Transaction transaction = session.BeginTransaction())
						{
							session.Save(pack);
							SincronizarPackProgresso(session, progresso);

							foreach (Puzzle puzzle in puzzles)
							{
								session.Save(puzzle);
							}
							
							transaction.Commit();
						}	
					}
					
					callback(pack, progresso);
				}
				else
				{
					callback(packLocal, packProgressoLocal);
				}
			});
		}

		/// <summary>
		/// Maps up to 10 recently played packs to their summaries from the stored collections. The
		/// result keeps the order GetLastInteractedPacks returns and drops packs with no summary.
		/// Example: recent P1, P2, P3 with summaries only for P3 and P1 gives P1, P3.
		/// </summary>
		public static List<PackResumo> ListNowPlayingPacks()
		{
			List<Pack> recentPacks;
			IEnumerable<PackCollection> collectionsProgresso;
			using (var session = new Session())
			{
				PackRepository packRepository = new PackRepository(session);
				PackCollectionRepository packCollectionRepository = new PackCollectionRepository(session);
				recentPacks = packRepository.GetLastInteractedPacks(10);
				collectionsProgresso = packCollectionRepository.FindAll();
			}

			Guid[] packIds = new Guid[recentPacks.Count];
			PackResumo[] packResumos = new PackResumo[recentPacks.Count];
			for (var i = 0; i < recentPacks.Count; i++)
			{
				packIds[i] = recentPacks[i].Id;
			}

			bool finished = false;
			int foundPacks = 0;
			
			foreach (var packCollection in collectionsProgresso)
			{
				foreach (var packResumo in packCollection.PackResumos)
				{
					// Each matching summary is placed at its pack's index, and the scan stops once
					// as many matches as recent packs have been found.
					if (packIds.Contains(packResumo.Id))
					{
						var index = Array.IndexOf(packIds, packResumo.Id);
						packResumos[index] = packResumo;
						foundPacks++;
						if (foundPacks == recentPacks.Count)
						{
							finished = true;
							break;
						}
					}
				}
				if (finished)
					break;
			}

			List<PackResumo> packs = new List<PackResumo>();
			for (var i = 0; i < packResumos.Length; i++)
			{
				if (packResumos[i] != null)
				{
					packs.Add(packResumos[i]);
				}
			}

			return packs;
		}
		
		/// <summary>
		/// Returns whether the pack's LastInteractionTime was updated and saved. A complete pack is
		/// never updated. Subscriber, bought or free packs always are. Otherwise every puzzle
		/// except index 0 counts. Example: an unpaid incomplete pack at puzzleIndex 0 gives false,
		/// and at index 2 gives true.
		/// </summary>
		public static bool UpdatePackLastInteractionTime(Guid packId, bool isPackComplete, bool isPackFree, bool isPuzzleFree, int puzzleIndex, bool isPackBought, bool isSubscriber)
		{
			bool updated = false;

			if (isPackComplete)
			{
				updated = false;
			}
			else if (isSubscriber || isPackBought || isPackFree)
			{
				updated = true;
			}
			else if (puzzleIndex == 0)
			{
				updated = false;
			}
			else
			{
				updated = true;
			}

			if (updated)
			{
				using (var session = new Session())
				{
					PackRepository packRepository = new PackRepository(session);
					// The pack must exist locally when updated is true, because
					// UpdateLastInteractionTime is called on the result.
					Pack pack = packRepository.GetPack(packId);

					pack.UpdateLastInteractionTime();

					session.Save(pack);
				}
			}
			
			return updated;
		}
		
		/// <summary>
		/// Updates the pack's LastInteractionTime unconditionally; the pack must be stored locally.
		/// </summary>
		public static void UpdatePackLastInteractionTime(Guid packId)
		{
			using (var session = new Session())
			{
				PackRepository packRepository = new PackRepository(session);
				Pack pack = packRepository.GetPack(packId);

				pack.UpdateLastInteractionTime();

				session.Save(pack);
			}
		}

		/// <summary>
		/// Returns the stored progress for the pack, or null.
		/// </summary>
		public static PackProgresso GetPackProgressoLocal(Guid packId)
		{
			PackProgresso progresso = null;

			using (Session session = new Session())
			{
				PackProgressoRepository packProgressoRepository = new PackProgressoRepository(session);

				progresso = packProgressoRepository.GetPackProgresso(packId);
			}

			return progresso;
		}

		/// <summary>
		/// Adds the given levels to the stored progress and saves it before any network call, so
		/// the completion survives being offline. Then the whole progress list is posted, and the
		/// server's progress is merged back on success.
		/// </summary>
		public static void CompletarPackFases(Guid packId, List<int> fases)
		{
			// Atualizar progresso localmente
			PackProgresso progressoFim = GetPackProgressoLocal(packId);
			
			foreach (int fase in fases)
			{
				progressoFim.AdicionarFase(fase);
			}
			
			using (Session session = new Session())
			{
				PackRepository packRepository = new PackRepository(session);
				Pack pack = packRepository.GetPack(packId);

				// The pack is finished when progress is already Completo or covers at least as
				// many levels as the pack has. Example: 10 levels and 10 in progress resets the
				// pack's time and calls Completar; 9 only saves the progress.
				bool salvarPack = progressoFim.Completo || !(pack.Fases.Count > progressoFim.Fases.Count);

				if (salvarPack)
				{
					pack.ResetLastInteractionTime();
					progressoFim.Completar();
				}

				using (Transaction transaction = session.BeginTransaction())
				{
					if (salvarPack)
					{
						session.Save(pack);
					}
					session.Save(progressoFim);
					
					transaction.Commit();	
				}
			}

			// Offline, only the levels passed in are queued. A missing player then sends nothing
			// and queues nothing.
			if (!InternetService.Instance.HasInternet())
			{
				AgendarCompletarPackFases(packId, fases);
				return;
			}

			Player player = PlayerService.GetPlayer();
			if (player == null)
			{
				return;
			}
			
			string fasesString = string.Empty;
            // The levels are joined with semicolons and no trailing separator; for example, 0, 4
            // and 7 give "0;4;7".
            for (var i = 0; i < progressoFim.Fases.Count; ++i)
            {
                fasesString += progressoFim.Fases[i] + (i == progressoFim.Fases.Count - 1 ? string.Empty : ";");
            }

			// Time.time is seconds since the game started, sent as "ts" and also mixed into the
			// hash.
			string ts = Time.time.ToString();
			// The hashed string combines the token, pack id, joined levels, timestamp and, when
			// complete, the word "completo". Its pieces and their order must match what the server
			// expects for "hsh".
			string toHash = $" {player.Token}fase={packId}pack:" + $";{fasesString};" + ts + (progressoFim.Completo ? "completo" : string.Empty);
			string hash = Velrolia.CodyCross.Util.Hash.MD5Helper.CalculateMD5Hash(toHash);
			
			WWWForm form = new WWWForm();
			form.AddField("token", player.Token);
			form.AddField("pack", packId);
			form.AddField("fases", progressoFim.Fases);
			form.AddField("comp", progressoFim.Completo.ToString());
			form.AddField("ts", ts);
			form.AddField("hsh", hash);
			
			Post(ACTION_COMPLETAR_PACK_FASES, form, response =>
			 {
				 if (response != null && response.Ok)
				 {
					 // The server's progress is merged into the local record rather than replacing
					 // it.
					 PackProgresso progressoInicio = new PackProgresso(ParseRecord(response, 0));
                     
					 using (Session session = new Session())
					 {
						 SincronizarPackProgresso(session, progressoInicio);
					 }
				 }
				 else
				 {
					 // Only the levels from this call are queued for retry, not the whole progress
					 // list.
					 AgendarCompletarPackFases(packId, fases);
				 }
			 }
			);
		}

		/// <summary>
		/// Keeps one queued record per pack id. A later failure merges its levels into the existing
		/// record through AdicionarFases instead of adding a second record.
		/// </summary>
		private static void AgendarCompletarPackFases(Guid packId, List<int> fases)
		{
			using (Session session = new Session())
			{
				ScheduledCompletarPackFaseRepository scheduledCompletarPackFaseRepository = new ScheduledCompletarPackFaseRepository(session);
				ScheduledCompletarPackFase schedule = scheduledCompletarPackFaseRepository.FindById(packId);
				if (schedule != null)
				{
					schedule.AdicionarFases(fases);
				}
				else
				{
					schedule = new ScheduledCompletarPackFase(packId, fases);
				}

				session.Save(schedule);
			}
		}

		/// <summary>
		/// Replays every queued completion. The queue is emptied before replay; any replay that
		/// fails again is re-queued by CompletarPackFases, and each replay also reapplies its
		/// levels locally.
		/// </summary>
		public static void TrackearCompletarPackFasesAgendados()
		{
			if (!InternetService.Instance.HasInternet())
			{
				return;
			}

			List<ScheduledCompletarPackFase> schedules = new List<ScheduledCompletarPackFase>();

			using (Session session = new Session())
			{
				ScheduledCompletarPackFaseRepository scheduledCompletarPackFaseRepository = new ScheduledCompletarPackFaseRepository(session);
				schedules = scheduledCompletarPackFaseRepository.FindAll();
				session.DeleteAll<ScheduledCompletarPackFase>();
			}

			foreach (ScheduledCompletarPackFase schedule in schedules)
			{
				CompletarPackFases(schedule.Pack, schedule.Fases);
			}
		}
		
		/// <summary>
		/// Inserts the server progress when the pack has none locally, and otherwise merges it
		/// through SincronizarComBackend and saves the merged record. The caller supplies the
		/// Session, so this can join the caller's open transaction.
		/// </summary>
		public static void SincronizarPackProgresso(Session session, PackProgresso packProgressoNovo)
		{
			PackProgresso packProgresso = new PackProgressoRepository(session).GetPackProgresso(packProgressoNovo.Pack);
			if (packProgresso == null)
			{
				session.Save(packProgressoNovo);
			}
			else
			{
				packProgresso.SincronizarComBackend(packProgressoNovo);
				
				session.Save(packProgresso);
			}
		}

		/// <summary>
		/// Returns false when the last recorded summaries update is below 86, or when either the
		/// summaries or the assets are empty. Otherwise it returns true.
		/// </summary>
		public static bool CheckMundosResumos()
		{
			if (UserDefaultsService.GetLastUpdateVersionForMundosResumos() < 86)
			{
				return false;
			}
			
			IEnumerable<MundoResumo> mundoResumos;
			IEnumerable<MundoAsset> mundoAssets;

			using (Session session = new Session())
			{
				MundoResumoRepository mundoResumoRepository = new MundoResumoRepository(session);
				MundoAssetRepository mundoAssetRepository = new MundoAssetRepository(session);

				mundoResumos = mundoResumoRepository.FindAll();
				mundoAssets = mundoAssetRepository.FindAll();
			}

			if (mundoResumos == null || mundoResumos.Count() <= 0)
			{
				return false;
			}

			if (mundoAssets == null || mundoAssets.Count() <= 0)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// True when world 1 is stored for the current language.
		/// </summary>
		public static bool CheckPrimeiroMundo()
		{
			Mundo mundo;
			Language lang = LanguageService.GetLanguage();

			using (Session session = new Session())
			{
				MundoRepository mundoRepository = new MundoRepository(session);
				mundo = mundoRepository.GetMundoByNumeroAndLanguage(1, lang.Id);
			}

			if (mundo == null)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Loads world 1 through CarregarMundo and reports whether a world came back. If
		/// CarregarMundo's background work throws, this callback is never invoked.
		/// </summary>
		public static void FixGetPrimeiroMundo(Action<bool> callback)
		{
			PuzzleService.CarregarMundo(1, (mundo) =>
			{
				callback(mundo != null);
			});
		}
	}
}
