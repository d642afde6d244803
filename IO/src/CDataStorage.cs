using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;

/// <summary>
/// Stores numbered data slots in a file laid out as a table of 16-byte headers followed by
/// fixed-size blocks, each block holding a 12-byte header and payload and linking to the next block
/// of the same slot.
/// </summary>
public class CDataStorage
{
    private const int HEADER_SIZE       = 16;
    private const int BLOCK_HEADER_SIZE = 12;

    private int m_NumBlocks;
    private int m_NumBlockIds;
    private int m_BlockDataSize;
    private int m_BlockDataSizeRaw;

    private int m_BlocksBegin;

    private CDataBlock[]  m_Blocks;
    private CDataHeader[] m_Headers;

    public CDataStorage()
    {
        // Arguments are in Init order: 8192-byte raw blocks, 128 blocks, 32 slot ids, giving 8180
        // payload bytes per block.
        Init(8192, 128, 32);
    }

    public CDataStorage(int _NumBlocks, int _NumBlockIds, int _RawBlockSize)
    {
        // Init takes the raw block size first, so the arguments are reordered here.
        Init(_RawBlockSize, _NumBlocks, _NumBlockIds);
    }

    private void Init(int _RawBlockSize, int _NumBlocks, int _NumBlockIds)
    {
        m_BlockDataSizeRaw = _RawBlockSize;
        m_NumBlocks        = _NumBlocks;
        m_NumBlockIds      = _NumBlockIds;
        m_BlockDataSize    = m_BlockDataSizeRaw - BLOCK_HEADER_SIZE;
        // Rounds the header table up to a multiple of the raw block size so block 0 starts on a
        // block boundary; the mask only works when the raw size is a power of two. Example: 32 ids
        // * 16 = 512 bytes, rounded up to 8192.
        m_BlocksBegin      = (m_NumBlockIds * HEADER_SIZE + m_BlockDataSizeRaw - 1) & (~(m_BlockDataSizeRaw-1));

        m_Blocks  = new CDataBlock[m_NumBlocks];
        m_Headers = new CDataHeader[m_NumBlockIds];
    
        for(int i = 0; i < m_NumBlockIds; ++i)
        {
            m_Headers[i] = new CDataHeader();
        }

        for(int i = 0; i < m_NumBlocks; ++i)
        {
            m_Blocks[i]  = new CDataBlock();
        }

        string msg = "CDataSave Init()\n" +
                     "Settings:\n" +
                     "Max:\t\t" + m_NumBlockIds + " BlockIds\n" +
                     "Max:\t\t" + m_NumBlocks + " Blocks with " + m_BlockDataSize + "Bytes\n" +
                     "Max netto capacity:\t" + m_NumBlocks * m_BlockDataSize + "Bytes (" + ((m_NumBlocks * m_BlockDataSize) / 1024).ToString() + "kByte) \n" +
                     "Max savegame size:\t" + (m_BlocksBegin + m_NumBlocks * m_BlockDataSizeRaw) + "Bytes (" + ((m_BlocksBegin + m_NumBlocks * m_BlockDataSizeRaw) / 1024).ToString() + "kBytes";
        CDralaviaDebug.Log(msg);
    }

    public void Load(string _Filename)
    {  
        // OpenOrCreate creates an empty file when none exists; Load then reads short headers,
        // which stay in their empty state.
        FileStream fstream = new FileStream(_Filename, FileMode.OpenOrCreate, FileAccess.Read); 
        if (fstream != null)
        {
            Load(fstream);
            fstream.Close();
        }
    }

    public void PrintUsageStatistics()
    {
        int UsedBlockIds = 0, FullBlocksCount = 0, PartlyBlocksCount = 0, DataInBytes = 0;

        for (int i = 0; i < m_Headers.Length; ++i)
        {
            // A start index of -1 marks an unused slot.
            if (m_Headers[i].m_StartBlockIdx >= 0)
            {
                ++UsedBlockIds;
                DataInBytes += m_Headers[i].DataSize;
            }
        }

        for (int i = 0; i < m_Blocks.Length; ++i)
        {
            if (m_Blocks[i].UsedSize > 0)
            {
                // A block counts as full only when its used size equals the payload size, not the
                // raw size.
                if (m_Blocks[i].UsedSize == m_BlockDataSize) ++FullBlocksCount;
                else ++PartlyBlocksCount;
            }
        }

        string msg = "Used " + UsedBlockIds + " of " + m_Headers.Length + " available ids\n";
        msg += "Used " + (FullBlocksCount + PartlyBlocksCount) + " of " + m_NumBlocks + " available blocks (partly: " + PartlyBlocksCount + " full: " + FullBlocksCount + ")\n";
        msg += "Stored: " + DataInBytes + "Bytes userdata\n";
        Log(msg);
    }

    public void Save(string _Filename)
    {
        Save(_Filename, false);
    }

    /// <summary>
    /// Save the database into a file
    /// </summary>
    /// <param name="_Filename">Filename to use</param>
    /// <param name="_bForceWriteUnchanged">True if we save all data independet how old it is false if not.</param>
    public void Save(string _Filename, bool _bForceWriteUnchanged) 
    {  
        // OpenOrCreate does not truncate, so unwritten regions keep their old bytes; this is what
        // lets only changed headers and blocks be written.
        FileStream fstream = new FileStream(_Filename, FileMode.OpenOrCreate, FileAccess.ReadWrite);
        
        if (fstream != null)
        {
            Save(fstream, _bForceWriteUnchanged);
            fstream.Close();
        }
    }

    /// <summary>
    /// Read the database from a stream
    /// </summary>
    /// <param name="_stream">The stream to initialize from</param>
    public void Load(System.IO.Stream _stream)
    {
        // Headers are read back to back from offset 0, in slot order, matching the layout Save
        // writes.
        _stream.Position = 0;
        for (int i = 0; i < m_Headers.Length; ++i)
        {
            m_Headers[i] = CDataHeader.FromStream(_stream);
        }

        for (int i = 0; i < m_Blocks.Length; ++i)
        {
            m_Blocks[i] = new CDataBlock();
        }

        // Tracks blocks already reached so that a start or next index pointing at a used block is
        // cut off instead of looping or being shared.
        bool[] loaded = new bool[m_Blocks.Length];
        for(int i = 0; i < m_Headers.Length; ++i)
        {
            int idx = m_Headers[i].m_StartBlockIdx;
            // A negative start index means an empty slot and is let through to the while loop,
            // which then does nothing.
            if (idx >= m_Blocks.Length || (idx >= 0 && loaded[idx]))
            {
                sLogError("Header(" + i + ") invalid first block index: " + idx);
                m_Headers[i].Clear();
                continue;
            }
            while(idx >= 0)
            {
                loaded[idx] = true;
                // Blocks are read only by following chains, so blocks no header reaches keep their
                // freshly constructed free state.
                _stream.Position = m_BlocksBegin + idx * m_BlockDataSizeRaw;
                m_Blocks[idx] = CDataBlock.FromStream(_stream, m_BlockDataSize);
                int next = m_Blocks[idx].m_NextBlockIdx;
                if (next >= m_Blocks.Length || (next >= 0 && loaded[next]))
                {
                    sLogError("Block(" + idx + ") invalid next block index: " + next);
                    // Cutting the chain here leaves the slot shorter than its stored DataSize;
                    // ReadDataBlock then logs and stops early.
                    m_Blocks[idx].m_NextBlockIdx = -1;
                    next = -1;
                }
                idx = next;
            }
        }

        DoSanityChecks();
    }

    /// <summary>
    /// Save the database into a stream
    /// </summary>
    public void Save(System.IO.Stream _stream, bool _bForceWriteUnchanged)
    {
        // Only blocks of slots whose header is written are visited below, so a changed block in a
        // slot with a clean header is skipped; WriteDataBlock marks the header dirty whenever one
        // of its blocks changed.
        bool[] HeadersSaved = new bool[m_Headers.Length];

        _stream.Position = 0;
        for (int i = 0; i < m_Headers.Length; ++i)
        {
            HeadersSaved[i] = m_Headers[i].IsDirty || _bForceWriteUnchanged;
                           
            if (HeadersSaved[i])
            {            
                // Seeks per header because unchanged headers in between are skipped rather than
                // rewritten.
                _stream.Position = i * HEADER_SIZE;
                m_Headers[i].IsDirty = false;
                m_Headers[i].ToStream(_stream);
            }
        }
       
        for (int i = 0; i < m_Headers.Length; ++i)
        {           
            if (HeadersSaved[i])
            {
                int BlockIdx = m_Headers[i].m_StartBlockIdx;
                while (BlockIdx >= 0)
                {
                    CDataBlock b = m_Blocks[BlockIdx];
                    if(b.IsDirty || _bForceWriteUnchanged)
                    {
                        b.IsDirty = false;                        
                        _stream.Position = m_BlocksBegin + BlockIdx * m_BlockDataSizeRaw;
                        b.ToStream(_stream);
                    }
                    BlockIdx = b.m_NextBlockIdx;
                }
            }            
        }
    }

    /// <summary>
    /// Delete all Datablocks (wipe the database clean)
    /// </summary>
    public void ClearAll()
    {
        for (int i = 0; i < m_Headers.Length; ++i)
        {
            ClearBlock(i);
        }
    }

    public void ClearBlock(int _BlockId)
    {
        if (m_Headers[_BlockId].m_StartBlockIdx >= 0)
        {
            CDataBlock block = m_Blocks[m_Headers[_BlockId].m_StartBlockIdx];
            // The next block is fetched before Clear, because Clear resets the link to -1.
            for (CDataBlock nextblock; block != null; block = nextblock)
            {
                nextblock = GetNextBlockForBlock(block);
                block.Clear();                            
            }
        }
        m_Headers[_BlockId].Clear(); 
    }

    /// <summary>
    /// Write a new datablock it replacing the old one
    /// </summary>
    /// <param name="_BlockId">The id of the block you want to write to</param>
    /// <param name="_Data">The data to write</param>
    public void WriteDataBlock(int _BlockId, byte[] _Data)
    {
        WriteDataBlock(_BlockId, _Data, 0);
    }

    /// <summary>
    /// Write a new datablock it replacing the old one
    /// </summary>
    /// <param name="_BlockId">The id of the block you want to write to</param>
    /// <param name="_Data">The data to write</param>
    public void WriteDataBlock(int _BlockId, byte[] _Data, int _Version)
    {
        CDataHeader DataHeader = GetDataHeaderForId(_BlockId);

        // The slot's own blocks and the free ones must hold the data, else nothing is changed.
        int missingBlocks = Math.Max(1, (_Data.Length + m_BlockDataSize - 1) / m_BlockDataSize);
        for (int i = DataHeader.m_StartBlockIdx; i >= 0; i = m_Blocks[i].m_NextBlockIdx) --missingBlocks;
        for (int i = 0; i < m_NumBlocks; ++i) if (m_Blocks[i].IsFree) --missingBlocks;
        if (missingBlocks > 0)
        {
            LogError("No more free blocks available");
            return;
        }

        CDataBlock DataBlock = GetStartBlockForHeader(DataHeader);

        // A new size or version makes the header dirty even when no block content changes, since
        // only a dirty header is saved.
        if (DataHeader.DataSize != _Data.Length || DataHeader.m_Version != _Version) DataHeader.IsDirty = true;
        DataHeader.DataSize = _Data.Length;        
        DataHeader.m_Version = _Version;

        // The first block is always written, so even empty data uses one block.
        int offset = DataBlock.CopyFromArray(_Data, 0, m_BlockDataSize);
        if (DataBlock.IsDirty) DataHeader.IsDirty = true;

        while (offset < DataHeader.DataSize)
        {
            // Reuses the existing chain and only takes a free block once the chain runs out. Extra
            // blocks beyond the new size stay linked and are not freed. The check above left enough
            // free blocks.
            int NextBlockIdx = DataBlock.m_NextBlockIdx < 0 ? GetEmptyBlockIdx() : DataBlock.m_NextBlockIdx;
            DataBlock.m_NextBlockIdx = NextBlockIdx;
            DataBlock = m_Blocks[NextBlockIdx];
            offset = DataBlock.CopyFromArray(_Data, offset, m_BlockDataSize);
            if (DataBlock.IsDirty) DataHeader.IsDirty = true;
        }

        if (DataHeader.IsDirty)
        {
            // The slot checksum is over the whole input array and is recomputed only when some
            // block changed.
            DataHeader.m_Crc = (int) CChecksumCalculator.Instance.ComputeChecksum(_Data);
        }
    }

    /// <summary>
    /// Read a datablock with all its data if data is not null or at least all data of the block it it is null
    /// </summary>
    /// <param name="_BlockId">The id of the block you want to read</param>
    /// <param name="_Data">a initialized byte array where to read the data into or null</param>
    public byte[] ReadDataBlock(int _BlockId, byte[] _Data)
    {
        return ReadDataBlock(_BlockId, _Data, 0);
    }

    /// <summary>
    /// Read a datablock with all its data if data is not null or at least all data of the block it it is null
    /// </summary>
    /// <param name="_BlockId">The id of the block you want to read</param>
    /// <param name="_Data">a initialized byte array where to read the data into or null</param>
    public byte[] ReadDataBlock(int _BlockId, byte[] _Data, int _Version)
    {
        CDataHeader DataHeader = GetDataHeaderForId(_BlockId);

        // A version mismatch returns null without touching the stored data.
        if(DataHeader.m_Version != _Version)
        {
            return null;
        }

        // A slot never written holds no data, and reading it takes no block.
        if (DataHeader.m_StartBlockIdx < 0) return _Data != null ? _Data : new byte[0];

        CDataBlock DataBlock = GetStartBlockForHeader(DataHeader);

        // A caller array that is larger than the data is kept; only the blocks' used bytes are
        // copied into it.
        if (_Data == null || _Data.Length < DataHeader.DataSize) _Data = new byte[DataHeader.DataSize];
        
        int offset = DataBlock.CopyToArray(_Data, 0, m_BlockDataSize);

        while (offset < DataHeader.DataSize)
        {
            int NextBlockIdx = DataBlock.m_NextBlockIdx;
            if (NextBlockIdx < 0 || NextBlockIdx >= m_Blocks.Length)
            {
                LogError("Error no such block idx!: " + NextBlockIdx);
                break;
            }
            DataBlock = m_Blocks[NextBlockIdx];
            offset = DataBlock.CopyToArray(_Data, offset, m_BlockDataSize);
        }

        return _Data;
    }

    /// <summary>
    /// Return the data checksum that was last read or written
    /// </summary>
    /// <param name="_BlockId">The id of the block you want to read</param>
    public int GetDataBlockChecksum(int _BlockId)
    {
        // Ids past the table return 0; negative ids are not checked.
        if (_BlockId < m_Headers.Length)
            return m_Headers[_BlockId].m_Crc;
        else
            return 0;
    }



    /**** Internal Functions ****/
    private int GetEmptyBlockIdx()
    {
        for (int i = 0; i < m_NumBlocks;++i)
        {
            if (m_Blocks[i].IsFree)
            {
                // Reserves the block right away so the next search cannot return it again.
                m_Blocks[i].IsFree = false;
                return i;
            }
        }

        LogError("No more free blocks available");
        return -1;
    }

    /// <summary>
    /// Return the header for an given id
    /// </summary>
    /// <param name="_Id">Id to get the header for</param>
    private CDataHeader GetDataHeaderForId(int _Id)
    {        
        return m_Headers[_Id];
    }

    /// <summary>
    /// Return the start block just initializing a new one 
    /// </summary>
    /// <param name="_DataHeader">Header to return the first block for</param>
    private CDataBlock GetStartBlockForHeader(CDataHeader _DataHeader)
    {
        CDataBlock InitialBlock = null;

        if (_DataHeader.m_StartBlockIdx < 0)
        {
            int emptyBlockIdx = GetEmptyBlockIdx();
            // WriteDataBlock checks for free blocks first, and reads take no block, so -1 does not
            // reach the index below.
            if (emptyBlockIdx < 0) LogError("No more free blocks available");

            InitialBlock = m_Blocks[emptyBlockIdx];
            _DataHeader.m_StartBlockIdx = emptyBlockIdx;
        }
        else
            InitialBlock = m_Blocks[_DataHeader.m_StartBlockIdx];

        return InitialBlock;
    }

    /// <summary>
    /// Get the next block attached to a given block
    /// </summary>
    /// <param name="_DataBlock">The block to get the next one for</param>
    private CDataBlock GetNextBlockForBlock(CDataBlock _DataBlock)
    {
        if (_DataBlock != null)
        {
            if (_DataBlock.m_NextBlockIdx >= 0)
            {
                if (_DataBlock.m_NextBlockIdx < m_Blocks.Length)
                    return m_Blocks[_DataBlock.m_NextBlockIdx];
                else
                    LogError("Error no such block idx!: " + _DataBlock.m_NextBlockIdx);
            }
        }
        return null;
    }

    private bool DoSanityChecks()
    {
        bool allCorrect = true;

        // Check if header first blocks are unique
        Dictionary<int, int> blockDict = new Dictionary<int, int>(m_Headers.Length);

        for (int i = 0; i < m_Headers.Length; ++i)
        {            
            // Each start index may belong to only one header.
            if (m_Headers[i].m_StartBlockIdx != -1)
            {
                if(blockDict.ContainsKey(m_Headers[i].m_StartBlockIdx))
                {
                    CDralaviaDebug.LogError("Header(" + i + ") First Block index double entry: Index: " + m_Headers[i].m_StartBlockIdx + " already in headeridx: " + blockDict[m_Headers[i].m_StartBlockIdx]);
                    allCorrect = false;
                }
                else
                {
                    blockDict[m_Headers[i].m_StartBlockIdx] = i;
                }
            }
        }

        // Check if Block next blocks are unique        
        Dictionary<int, int> nextDict = new Dictionary<int, int>(m_Blocks.Length);

        for (int i = 0; i < m_Blocks.Length; ++i)
        {
            // Each block may be the next of only one other block.
            if (m_Blocks[i].m_NextBlockIdx != -1)
            {
                if (nextDict.ContainsKey(m_Blocks[i].m_NextBlockIdx))
                {
                    CDralaviaDebug.LogError("Block(" + i + ") Next Block index double entry: Index: " + m_Blocks[i].m_NextBlockIdx + " already in blockidx: " + nextDict[m_Blocks[i].m_NextBlockIdx]);
                    allCorrect = false;
                }
                else
                {
                    nextDict[m_Blocks[i].m_NextBlockIdx] = i;
                }
            }
        }

        // get all blocks not free
        Dictionary<int, object> notFreeblockDict = new Dictionary<int,object>(m_Blocks.Length);
        for (int i = 0; i < m_Blocks.Length; ++i)
        {
            // Blocks marked in use but reached from no header are reported only; they do not make
            // the result false.
            if (!m_Blocks[i].IsFree)
                notFreeblockDict.Add(i, null);
        }

        //remove referenced blocks
        for (int i = 0; i < m_Headers.Length; ++i)
        {
            int idx = m_Headers[i].m_StartBlockIdx;
            while (idx >= 0)
            {
                notFreeblockDict.Remove(idx);               
                idx = m_Blocks[idx].m_NextBlockIdx;
            }       
        }

        //and check the rest to be empty
        foreach (int idx in notFreeblockDict.Keys)
        {
            CDralaviaDebug.LogError("BlockIdx : " + idx + " seems not to be references by any header or other block");
                        
        }

        return allCorrect;
    }

    /// <summary>
    /// Log a simple message to the default log.
    /// </summary>
    /// <param name="_Message">The message to log.</param>
    private static void Log(string _Message)
    {
        CDralaviaDebug.Log(_Message);
    }

    private void LogError(string _Message)
    {
        sLogError(_Message);
        PrintUsageStatistics();
    }

    private static void sLogError(string _Message)
    {
        CDralaviaDebug.LogError(_Message);
    }

    /// <summary>
    /// A single datablock that is part of one datablock 
    /// </summary>
    private class CDataBlock
    {
        private int m_UsedSize;

        internal int m_Crc;
        internal int m_NextBlockIdx;
        internal byte[] m_Data;

        /// <summary>
        /// The top four bits of m_UsedSize carry flags: bit 30 dirty, bit 29 free; the getter masks
        /// bits 28 to 31 out of the size.
        /// </summary>
        internal int UsedSize
        {
            get { return m_UsedSize & (~(1 << 31 | 1 << 30 | 1 << 29 | 1 << 28)); }
            // The masks are 1 << 30 and 1 << 29 because minus binds tighter than the shift, so the
            // setter keeps the flag bits and ORs in the new size.
            set { m_UsedSize = value | (m_UsedSize & (1 << 31 - 1) | m_UsedSize & (1 << 30 - 1)); }
        }

        internal bool IsDirty
        {
            get { return ((m_UsedSize & (1 << 30)) != 0); }
            set { if (value) m_UsedSize |= (1 << 30); else m_UsedSize &= (~(1 << 30)); }
        }

        internal bool IsFree
        {
            get { return ((m_UsedSize & (1 << 29)) != 0); }
            set { if (value) m_UsedSize |= (1 << 29); else m_UsedSize &= (~(1 << 29)); }
        }

        internal CDataBlock()
        {
            m_NextBlockIdx = -1;
            IsFree = true;
            IsDirty = true;
        }

        internal void ToStream(Stream _Stream)
        {
            _Stream.Write(System.BitConverter.GetBytes(m_UsedSize), 0, 4);
            _Stream.Write(System.BitConverter.GetBytes(m_Crc), 0, 4);
            _Stream.Write(System.BitConverter.GetBytes(m_NextBlockIdx), 0, 4);

            // Only the used part of the payload is written; the rest of the block in the file is
            // left as it was.
            if(UsedSize > 0) _Stream.Write(m_Data, 0, UsedSize);
            
        }

        /// <summary>
        /// Create a block from a stream
        /// </summary>
        /// <param name="_Stream">The stream to initialize from</param>
        /// <param name="_BlockDataSize">The memory to allocate for the a datablock</param>
        /// <returns>A new initialized datablock</returns>
        internal static CDataBlock FromStream(Stream _Stream, int _BlockDataSize)
        {
            CDataBlock Block = new CDataBlock();
            byte[] data = new byte[BLOCK_HEADER_SIZE];            

            if(_Stream.Read(data, 0, BLOCK_HEADER_SIZE) == BLOCK_HEADER_SIZE)
            {               
                Block.m_UsedSize     = BitConverter.ToInt32(data,  0);
                Block.m_Crc          = BitConverter.ToInt32(data,  4);
                Block.m_NextBlockIdx = BitConverter.ToInt32(data, 8);
                if (Block.UsedSize > _BlockDataSize)
                {
                    sLogError("Error creating CDataBlock");
                    // Clamps a corrupt size so the payload read below cannot overrun the buffer.
                    Block.UsedSize = _BlockDataSize;
                }
                if (Block.UsedSize > 0)
                {
                    Block.m_Data = new byte[_BlockDataSize];                    
                    if (_Stream.Read(Block.m_Data, 0, Block.UsedSize) != Block.UsedSize)
                        sLogError("Error creating CDataBlock");
                }
            }

            return Block;            
        }

        internal int CopyFromArray(byte[] _Data, int _Offset, int _BlockDataSize)
        {
            if (m_Data == null) m_Data = new byte[_BlockDataSize];
            int amountofdatatocopy = Math.Min(_Data.Length - _Offset, _BlockDataSize);
            
            int oldSize = UsedSize;
            UsedSize = amountofdatatocopy;
            Buffer.BlockCopy(_Data, _Offset, m_Data, 0, amountofdatatocopy);        
            
            int oldCrc = m_Crc;
            // The checksum is over the whole buffer, including stale bytes past the used size, so
            // a changed used size marks the block dirty as well as a changed checksum.
            m_Crc = (int)CChecksumCalculator.Instance.ComputeChecksum(m_Data);
            if(oldCrc != m_Crc || oldSize != UsedSize)
                IsDirty = true;

            _Offset += amountofdatatocopy;
            return _Offset;
        }

        internal int CopyToArray(byte[] _Data, int _Offset, int _BlockDataSize)
        {
            
            int amountofdatatocopy = Math.Min(_Data.Length - _Offset, UsedSize);

            if (amountofdatatocopy == 0) return _Offset;

            if (m_Data == null) m_Data = new byte[_BlockDataSize];
            Buffer.BlockCopy(m_Data, 0, _Data, _Offset, amountofdatatocopy);
            _Offset += amountofdatatocopy;
            return _Offset;
         
            
        }

        internal void Clear()
        {
            m_NextBlockIdx = -1;
            UsedSize = 0;
            IsFree = true;
            IsDirty = true;
            m_Crc = 0;
        }

    }

    private class CDataHeader
    {
        public int m_StartBlockIdx;
        public int m_Version;
        public int m_Crc;

        private int m_DataSize;

        /// <summary>
        /// Bit 30 of m_DataSize is the dirty flag, so it is written to the file together with the
        /// size.
        /// </summary>
        internal int DataSize
        {
            get { return m_DataSize & (~(1 << 30)); }
            set { m_DataSize = value | (m_DataSize & (1 << 30)); }
        }

        internal bool IsDirty
        {
            get { return ((m_DataSize & (1 << 30)) != 0); }
            set { if (value) m_DataSize |= (1 << 30); else m_DataSize &= (~(1 << 30)); }
        }

        internal CDataHeader()
        {
            m_StartBlockIdx = -1;
            m_DataSize = 0;
            IsDirty = true;
        }

        internal void ToStream(Stream _Stream)
        {
            _Stream.Write(System.BitConverter.GetBytes(m_DataSize), 0, 4);
            _Stream.Write(System.BitConverter.GetBytes(m_StartBlockIdx), 0, 4);
            _Stream.Write(System.BitConverter.GetBytes(m_Version), 0, 4);
            _Stream.Write(System.BitConverter.GetBytes(m_Crc), 0, 4);
        }

        internal static CDataHeader FromStream(Stream _Stream)
        {
            CDataHeader DataHeader = new CDataHeader();
            byte[] data = new byte[HEADER_SIZE];

            if (_Stream.Read(data, 0, HEADER_SIZE) == HEADER_SIZE)
            {
                DataHeader.m_DataSize       = BitConverter.ToInt32(data, 0);
                DataHeader.m_StartBlockIdx  = BitConverter.ToInt32(data, 4);
                DataHeader.m_Version        = BitConverter.ToInt32(data, 8);
                DataHeader.m_Crc            = BitConverter.ToInt32(data, 12);
            }
            return DataHeader;
        }

        internal void Clear()
        {
            m_StartBlockIdx = -1;
            m_DataSize = 0;
            IsDirty = true;
            m_Crc = 0;
        }
    }
}
