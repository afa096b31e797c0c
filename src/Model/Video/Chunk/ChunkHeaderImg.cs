/*
 * Reads the image header at the front of a streamed frame, using a running byte cursor. Each field
 * is either read or skipped by its width. ImageStreamingIR builds it from offset 0 of the frame
 * and checks NbLine and NbCol before decoding pixels, which start at its HEADER_SIZE of 128.
 */
using WeldaTix.Model;

namespace WeldaTix.Model.Video.Chunk
{
    internal class ChunkHeaderImg
    {
        private int _acqMinId; //4 octets
        private int _acqMaxId; //4 octets
        private int _acqNb; //4 octets
        private int _nbLine; //2 octets
        private int _nbCol; //2 octets
        private float _distance; //4 octets

        public int AcqMinId
        {
            get { return _acqMinId; }
        }

        public int AcqMaxId
        {
            get { return _acqMaxId; }
        }

        public int AcqNb
        {
            get { return _acqNb; }
        }

        public int NbLine
        {
            get { return _nbLine; }
        }

        public int NbCol
        {
            get { return _nbCol; }
        }

        public float Distance
        {
            get { return _distance; }
        }

        public ChunkHeaderImg(byte[] tab, int offset, int longueurChunk) 
        {
            int i = offset; // position octet courant           
            this._acqNb = LectureFichier.ValeurChamp(tab, i, 4, true);
            i += 4;
            this._nbLine = LectureFichier.ValeurChamp(tab, i, 2, true);
            i += 2;
            this._nbCol = LectureFichier.ValeurChamp(tab, i, 2, true);
            i += 2;
            i += 4;
            i += 2;
            i += 2;
            i += 2;
            i += 2;
            i += 4;
            i += 4;
            i += 4;
            i += 4;
            // After the skipped fields the cursor is 36 bytes past offset, so distance is read
            // there.
            this._distance = LectureFichier.ValeurChampFloat(tab, i, 4, true);
            i += 4;
            i += 8;
            i += 8;
            i += 8;
            i += 8;
            i += 8;
            i += 8;
            i += 8;
            i += 4;
            i += 8;
            // The skipped run brings the cursor to byte 108 for acqMinId, and acqMaxId follows at
            // 112. The trailing skips end the cursor at 128, matching HEADER_SIZE.
            this._acqMinId = LectureFichier.ValeurChamp(tab, i, 4, true);
            i += 4;
            this._acqMaxId = LectureFichier.ValeurChamp(tab, i, 4, true);
            i += 4;
            i += 4;
            i += 4;
            i += 4;
        }
    }
}
