using System;
using Velrolia.CodyCross.Util.Device;

namespace Velrolia.CodyCross.Domain
{
    public class Device
    {
        public Device()
        {
            Id = Guid.NewGuid();
            PushId = string.Empty;
            FirebasePushId = string.Empty;
            AppsflyerId = string.Empty;
            Sounds = true;
            Music = true;
            SelectFirstSlot = false;
            EraseWrongWord = true;
            SkipFilledSlots = true;
            if (DeviceInfo.GetLocale().Country == "FR" || DeviceInfo.GetLocale().Country == "BE")
                PreferedKeyboardLayout = "fr";
            else
                PreferedKeyboardLayout = "en";
            
            PuzzleDifficulty = PuzzleDifficulty.UNKNOWN;
            JogadaGuiadaCompleted = false;
            JogadaGuiadaReportWordsCompleted = false;
            JogadaGuiadaSetaProximaCifraCompleted = false;
            JogadaGuiadaPalavraMaeCompleted = false;
            JogadaGuiadaHintZoomCompleted = false;
            MostrarJogadaGuiadaMapa = true;
            PuzzlesCompleted = 0;
        }

        public Device(Guid deviceId) : this()
        {
            Id = deviceId;
        }

        public Guid Id { get; set; }
        public string PushId { get; set; }
        public string FirebasePushId { get; set; }
        public string AppsflyerId { get; set; }
        public bool Sounds { get; set; }
        public bool Music { get; set; }
        public bool SelectFirstSlot { get; set; }
        public bool EraseWrongWord { get; set; }
        public bool SkipFilledSlots { get; set; }
        public string PreferedKeyboardLayout { get; set; }
        public PuzzleDifficulty PuzzleDifficulty { get; set; }

        public bool JogadaGuiadaCompleted { get; set; }

        public bool JogadaGuiadaReportWordsCompleted { get; set; }

        public bool JogadaGuiadaSetaProximaCifraCompleted { get; set; }

        public bool JogadaGuiadaPalavraMaeCompleted { get; set; }

        public bool JogadaGuiadaHintZoomCompleted { get; set; }

        public bool MostrarJogadaGuiadaMapa { get; set; }
        public int PuzzlesCompleted { get; set; }

        public void CompletePuzzle()
        {
            PuzzlesCompleted++;
        }

        public void CompletarJogadaGuiada()
        {
            JogadaGuiadaCompleted = true;
        }

        public void CompletarJogadaGuiadaNoMapa()
        {
            MostrarJogadaGuiadaMapa = false;
        }

        public void CompletarJogadaGuiadaReportWords()
        {
            JogadaGuiadaReportWordsCompleted = true;
        }

        public void CompletarJogadaGuiadaSetaProximaCifra()
        {
            JogadaGuiadaSetaProximaCifraCompleted = true;
        }

        public void CompletarJogadaGuiadaHintZoom()
        {
            JogadaGuiadaHintZoomCompleted = true;
        }

        public void CompletarJogadaGuiadaPalavraMae()
        {
            JogadaGuiadaPalavraMaeCompleted = true;
        }
    }
}
