/*
 * Draws an IMGUI grid of debug buttons, each firing one service call by hand, plus a full start-up
 * sequence and two transaction smoke tests. OnGUI runs once per GUI event, which can be several
 * times a frame, but GUI.Button returns true only in the event that completes a click, so each
 * action runs once per click. OnApplicationStart calls the services in a fixed order. GetBtnRect
 * places buttons on a grid of rows and columns using the space, width and height fields. The
 * nested Customer type is the document stored by the LiteDB test.
 */
using UnityEngine;
using System;
using Velrolia.CodyCross.Service;
using Velrolia.CodyCross.Domain;
using Velrolia.CodyCross.Util.Billing;
using LiteDB;
using Velrolia.CodyCross.DataMapper;
using Velrolia.CodyCross.Controller.Map;
using Velrolia.CodyCross.Controller.Loading;
using UnityEngine.UI;
using Velrolia.CodyCross.Controller.Sound;
using Velrolia.CodyCross.Util;
using Velrolia.CodyCross.DataMapper.Repository;

namespace Velrolia.CodyCross.Controller.Test
{
    public class DatabaseTestController : MonoBehaviour {

		private void Awake () {
			
		}
		
		private void OnGUI(){

            if (GUI.Button(GetBtnRect(0,0), "OnApplicationStart")) {
                OnApplicationStart();
            }

            if (GUI.Button(GetBtnRect(0,1), "AppAberto")) {
                PlayerService.AppAberto();
            }
                                    
            if (GUI.Button(GetBtnRect(0,2), "CheckVersion")) {
                ConfigService.CheckVersion();    
            }
                                                
            if (GUI.Button(GetBtnRect(0,3), "UpdateGlobalSettings"))
            {
                ConfigService.UpdateGlobalSettings();    
            }

            if (GUI.Button(GetBtnRect(1,0), "UpdateLanguages")) {
                LanguageService.UpdateLanguages();  
            }
                                                
            if (GUI.Button(GetBtnRect(1,1), "UpdateCountries"))
            {
                var timeBegan = Time.time;
                
                // Passes a callback that does nothing, so the result of the update is not used;
                // OnApplicationStart calls the parameterless form instead.
                CountryService.UpdateCountries((success) => {

                });    
            }

            if (GUI.Button(GetBtnRect(1,2), "UpdateMundosResumo"))
            {
                PuzzleService.UpdateMundosResumo();    
            }
            
            if (GUI.Button(GetBtnRect(1,3), "SincronizarProgressoComBackend")) {
                PlayerService.SincronizarProgressoComBackend();    
            }
                                    
            if (GUI.Button(GetBtnRect(2,0), "UpdateProducts")) {
                ProductService.UpdateProducts();
            }
            
            if (GUI.Button(GetBtnRect(2,1), "Login")) {
                // Logs in with an empty string as the first argument; the player and new-player
                // flag passed back are not used.
                PlayerService.Login(string.Empty, delegate(Player p, bool newPlayer) {

                });
            }
                
            if (GUI.Button(GetBtnRect(2,2), "CarregarMundo1")) {
                var timeBegan = Time.time;
                
                PuzzleService.CarregarMundo( 1, mundo => {
                } );
            }
            
            
            
            if (GUI.Button(GetBtnRect(2,3), "Testar transaction")){
                // The file sits under the persistent data path, so it is reused across runs, and
                // every click adds three more documents because each Customer gets a new Guid Id.
                string databasePath = string.Format("{0}/{1}", BaseService.APLICATION_PERSISTENT_DATA_PATH, "testTransaction.db");
                // The using block disposes the database when it exits, which closes the file even
                // if an insert throws.
                using (var db = new LiteDatabase(databasePath)) {
                    // Get customer collection
                    var col = db.GetCollection<Customer>("customer");

                    // Begin trans
                    if (db.BeginTrans()) {
                        // insert, update and delete operations here
                        col.Insert(new Customer { Name = "John Doe" });
                        col.Insert(new Customer { Name = "Joanna Doe" });
                        col.Insert(new Customer { Name = "Foo Bar" });

                        // Nothing is written for good until Commit; closing the database
                        // without it rolls back all three inserts.
                        db.Commit();
                    }
                }
            }

            if (GUI.Button(GetBtnRect(3,0), "Transaction session")){
                // Repeats the three-insert transaction through the project's Session and
                // Transaction types with Device entities; the using blocks dispose the transaction
                // first, then the session.
                using (var session = new Session()) {
                    using (Transaction transaction = session.BeginTransaction()) {
                        session.Save(new Device());
                        session.Save(new Device());
                        session.Save(new Device());

                        transaction.Commit();
                    }
                }
            }

            if (GUI.Button(GetBtnRect(3,1), "ApagarPuzzlesSemFases"))
            {
                using (var session = new Session())
                {
                    var mundoRepository = new MundoRepository(session);
                    
                    // The two ids differ only in their last digit; the boolean results are not
                    // stored, so clicking only runs the repository query.
                    mundoRepository.ExistsMundoWithPuzzleId( new Guid( "7f95fd5b-d680-4667-a0f8-219d35249312" ) );
                    mundoRepository.ExistsMundoWithPuzzleId( new Guid( "7f95fd5b-d680-4667-a0f8-219d35249311" ) );
                }
            }
        }

        /// <summary>
        /// Records the app opening and consumes scheduled power-ups before billing and achievements
        /// are prepared, then unschedules notifications and refreshes the remote data.
        /// </summary>
        private void OnApplicationStart()
        {
            PlayerService.AppAberto();
            PlayerService.ConsumirPowerupsAgendados();

            BillingUtil.PrepareBilling(gameObject);
            
            //After app open and achievement update services. Also achievement events may be locally schedulled
            AchievementService.Update((success) =>
            {
                // Scheduled achievements are tracked only after a successful update; on failure
                // this call tracks nothing.
                if (success)
                {
                    AchievementService.TrackearAchievementsAgendados();
                }
            });

            NotificationService.UnscheduleAll();
            
            // None of these seven calls is given a callback here, so this method never learns
            // whether any of them succeeded.
            ConfigService.CheckVersion();
            ConfigService.UpdateGlobalSettings();
            LanguageService.UpdateLanguages();
            CountryService.UpdateCountries();
            PuzzleService.UpdateMundosResumo();
            PlayerService.SincronizarProgressoComBackend();
            ProductService.UpdateProducts();
        }

        /// <summary>
        /// Converts a grid cell to a screen rect: x = space*(col+1) + col*width, so with space 5
        /// and width 150, column 2 starts at 5*3 + 2*150 = 315, and row 1 starts at 5*2 + 40 = 50.
        /// Each button is 150 by 40, with a 5-pixel gap between buttons.
        /// </summary>
        Rect GetBtnRect(int line, int col){
            return new Rect(space * (col+1) + col * width, space * (line+1) + line * height, width, height);
        }

        /// <summary>
        /// Gap, button width and button height in GUI pixels, read by GetBtnRect.
        /// </summary>
        private float space = 5;
        private float width = 150;
        private float height = 40;

        /// <summary>
        /// Start this instance.
        /// </summary>
		void Start () {
			
		}

        /// <summary>
        /// Update this instance.
        /// </summary>
        void Update()
        {
        }
        
        /// <summary>
        /// Document type for the customer collection used in the transaction test.
        /// </summary>
        public class Customer {
            public Guid Id;
            public string Name;

            public Customer()
            {
                // Every instance gets a fresh Guid, so inserted documents never share an Id, and
                // Name starts as an empty string rather than null.
                Id = Guid.NewGuid();
                Name = string.Empty;
            } 
            
            /// <summary>
            /// Chains to the default constructor first, so the Id is assigned before Name is
            /// overwritten.
            /// </summary>
            public Customer(string name) : this()
            {
                Name = name;
            }
        }
        
    }}
