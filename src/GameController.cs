/*
 * Runs the game scene's idle farm simulation over save data held by the GlobalObjects singleton
 * (UD for user data, UM for unit master data). A one-second coroutine feeds placed units from the
 * shared bait stock, starves unfed ones into meat, breeds new units on each kind's timer, queues
 * alert popups and plays random cries. Time spent away is replayed by _CalcBaitAndBorn, which
 * builds a time-sorted list of feeding and birth events and applies them to the data without
 * creating objects. Warnings wait in a queue and Update opens them one at a time; the modal's
 * close callback dequeues the head and frees the next one. New units pass through _AddUnit, which
 * checks limits and fills a free save slot, and may then get a prefab under the FarmBg object.
 */
using UnityEngine;
using System.Collections;
using Game;
using System.Collections.Specialized;
using UniLinq;
using System.Collections.Generic;

//--------------------------------------------------------
//  GameController.cs
//  [Gameシーン] ゲーム進行管理
//--------------------------------------------------------
public class GameController : MonoBehaviour
{
    /// <summary>
    /// One replayed event for offline catch-up: at time UT, either a feeding pass (TypeBait) or a
    /// birth (TypeBorn) of the kind in pINFO/pMAST. TypeBait is lower than TypeBorn so that
    /// _BBCompare puts feeding first when both fall on the same time.
    /// </summary>
    class _BBNode
    {
        public const int TypeBait = 1;
        public const int TypeBorn = 2;

        /// <summary>
        /// Event time on the GameUtility.getNowUT clock, the same clock as eatTime, nextUpTime and
        /// deathTime.
        /// </summary>
        public long UT;
        public int TYPE;

        public SaveData.UserUnitInfo pINFO;
        public AssetUnitMaster.Data pMAST;
    }

    //--------------------------------------------------------
    // ユニット個体追加の戻り値
    //--------------------------------------------------------
    public enum AddUnitReturn
    {
        /// <summary>
        /// Values from 1000 upward (PutOverUnits, LockedUnit 1001, BaitLess 1002) are gameplay
        /// refusals. Values from -1000 upward (Syntax, NotFoundUnitData -999, NotFoundEmpty -998)
        /// are data problems.
        /// </summary>
        Success = 0,                // 成功
        PutOverUnits = 1000,        // 配置数が多すぎる
        LockedUnit,                 // 未ロックユニット
        BaitLess,                   // ベイトが足りない
        Syntax = -1000,             // 構文エラー
        NotFoundUnitData,           // ユニットデータが存在しない
        NotFoundEmpty,              // 空きがない
    }

    //--------------------------------------------------------
    // 警告
    //--------------------------------------------------------
    public enum Warning
    {
        /// <summary>
        /// The warning type travels through ModalWarning.Result as an int and is cast back in the
        /// close callback, so the numbering must stay stable. The explicit 5 and 10 pin
        /// ErrorCoinLessGachaNB and ErrorNetwarkInit; UnlockAnimal follows as 12.
        /// </summary>
        AlertAnimalZero = 0,        // 生存アニマル 0
        AlertAnimalMax,             // 生存アニマル 最大
        AlertBaitZero,              // ベイト 0
        ErrorBaitLess,              // ベイト不足
        ErrorCoinLessGacha,         // コイン不足
        ErrorCoinLessGachaNB = 5,   // コイン不足
        ErrorNetwarkStore,          // ストア接続不可
        ErrorFunctionLimit,         // ベータ限定機能制限
        ErrorUnityAds,              // UnityAdsの失敗
        ErrorUnknown,               // 未知のエラー
        ErrorNetwarkInit = 10,      // 課金の初期化失敗
        ErrorUnityAdsCount,         // UnityAdsのカウント失敗
        UnlockAnimal,               // アンロックしました
    }

    //--------------------------------------------------------
    //  メンバ変数
    //--------------------------------------------------------
    private  Camera     m_mainCamera;
    /// <summary>
    /// Set through ActiveScene. UIHeader, UIMainMenu and the menu methods search its UI, so it must
    /// be set before they are used.
    /// </summary>
    private  SceneBase  m_mainScene;
    /// <summary>
    /// Cached by BGObj after the first lookup of the object named "FarmBg".
    /// </summary>
    private  GameObject m_bgObject;
    /// <summary>
    /// True while a warning modal opened by ShowWarningEx is on screen. The default close callback
    /// sets it back to false.
    /// </summary>
    private  bool       m_isWarning;
    /// <summary>
    /// When true, OnEnable starts the simulation and OnApplicationPause handles pause and resume.
    /// Changing it does not stop a coroutine that is already running.
    /// </summary>
    private  bool       m_isCoroutine       = true;
    /// <summary>
    /// Guard for StartSimulation so that a second _CoroutineExecute is never started while one
    /// runs. StopSimulation clears it.
    /// </summary>
    private  bool       m_isStartCoroutine;
    /// <summary>
    /// Mirrors whether _OnSwipe is subscribed to TouchManager.Drag.
    /// </summary>
    private  bool       m_isSwipe;

    /// <summary>
    /// Maps a unit id to the ids of locked units whose unlock conditions name it, or to the single
    /// value "none". NameValueCollection keeps several values per key. UnlockCheck fills an entry
    /// on first use and removes it whenever something unlocks through it.
    /// </summary>
    private NameValueCollection             m_unlockCache = new NameValueCollection();
    /// <summary>
    /// Pending warnings. ShowWarning never adds a type that is already queued. The head stays in
    /// the queue while its modal is open and is removed when that modal closes.
    /// </summary>
    private Queue<Warning>                  m_warningQueue = new Queue<Warning>();

    //========================================================
    /// <summary>
    /// コルーチン有効フラグ設定。
    /// </summary>
    public bool IsCoroutine
    {
        get
        {
            return m_isCoroutine;
        }

        set
        {
            // Only stores the flag. It takes effect at the next OnEnable or application pause.
            m_isCoroutine = value;
        }
    }

    //========================================================
    /// <summary>
    /// スワイプ有効フラグ設定。
    /// </summary>
    public bool IsSwipe
    {
        get
        {
            return m_isSwipe;
        }

        set
        {
            // Acts only when the value really changes, so the handler is never subscribed twice.
            // If TouchManager is missing, the flag stays unchanged and a later set tries again.
            if( (m_isSwipe != value) && TouchManager.Instance )
            {
                m_isSwipe = value;
                if( m_isSwipe )
                {
                    TouchManager.Instance.Drag += this._OnSwipe;
                }
                else
                {
                    TouchManager.Instance.Drag -= this._OnSwipe;
                }
            }
        }
    }

    //========================================================
    /// <summary>
    /// 警告中か取得。
    /// </summary>
    public bool IsWarning
    {
        get
        {
            return m_isWarning || m_warningQueue.Count > 0; // モーダルが出ていなくても警告キューがあったら警告中とみなす
        }

        private set
        {
            m_isWarning = value;
        }
    }

    //========================================================
    /// <summary>
    /// warningの実行権を握る。
    /// </summary>
    private void _executeWarning()
    {
        // Called every frame from Update. The head is peeked, not removed, and m_isWarning blocks
        // a second modal until the close callback dequeues the head.
        if (m_isWarning == false && m_warningQueue.Count > 0)
        {
            ShowWarningEx(m_warningQueue.Peek());
        }
    }

    //========================================================
    //  メソッド
    //========================================================
    public void ShowWarning( Warning i_type )
    {
        // The coroutine raises the same alert every second while its condition holds. This check
        // keeps at most one pending entry per type.
        if (m_warningQueue.Contains(i_type))
            return;
        
        m_warningQueue.Enqueue(i_type);
    }
    /// <summary>
    /// Opens a warning modal directly; the queue does not have to be involved. Message text comes
    /// from MsgMaster keys. The two animal-count alerts can be turned off in user config and offer
    /// a "don't show again" checkbox.
    /// </summary>
    public void ShowWarningEx( Warning i_type, ModalBase.OnClosedCallback i_callback = null )
    {
        MessageData         _MsgMaster = SingletonMonoBehaviour<GlobalObjects>.Instance.MsgMaster;
        bool _isBackArea       = true;
        bool _isActive         = true;
        bool _isUseCheckBox    = false;
        string _captionText    = string.Empty;
        string _messageText    = string.Empty;
        switch( i_type )
        {
            case Warning.AlertAnimalZero:
                // When the user has switched this alert off, _isActive becomes false and no modal
                // opens.
                _isActive       = SingletonMonoBehaviour<GlobalObjects>.Instance.UD.data.conf.isAlertAnimalZero;
                _isUseCheckBox  = true;
                _messageText    = _MsgMaster.GetText( "KEY_warning03" );
                break;
            case Warning.AlertAnimalMax:
                _isActive       = SingletonMonoBehaviour<GlobalObjects>.Instance.UD.data.conf.isAlertAnimalMax;
                _isUseCheckBox  = true;
                _messageText    = _MsgMaster.GetText( "KEY_warning05" );
               break;
            case Warning.AlertBaitZero:
                _messageText    = _MsgMaster.GetText( "KEY_warning04" );
                break;
            case Warning.ErrorBaitLess:
                _messageText    = _MsgMaster.GetText( "KEY_warning11" );
                break;
            case Warning.ErrorCoinLessGachaNB:
                _isBackArea     = false;
                // Same text as ErrorCoinLessGacha. The only difference is that IsBackArea is
                // false.
                _messageText    = string.Format( _MsgMaster.GetText( "KEY_capsule05_B" ), 1000 );
                break;
            case Warning.ErrorCoinLessGacha:
                _messageText    = string.Format( _MsgMaster.GetText( "KEY_capsule05_B" ), 1000 );
                break;
            case Warning.ErrorNetwarkStore:
                _messageText    = _MsgMaster.GetText( "KEY_warning08" );
                break;
            case Warning.ErrorFunctionLimit:
                _messageText    = _MsgMaster.GetText( "KEY_warning10" );
                break;
            case Warning.ErrorUnityAds:
                _messageText    = _MsgMaster.GetText( "KEY_warning12" );
                break;
            case Warning.ErrorUnityAdsCount:
                _messageText    = _MsgMaster.GetText( "KEY_warning18" );
                break;
            case Warning.UnlockAnimal:
                _messageText    = _MsgMaster.GetText( "KEY_warning07" );
                _captionText    = _MsgMaster.GetText( "KEY_warning06" );
                break;
            case Warning.ErrorNetwarkInit:
                _messageText    = _MsgMaster.GetText( "KEY_warning17" );
                break;
            // ErrorUnknown has no case of its own and ends up here with a fixed English message.
            default:
                _messageText    = "unknown error!";
                break;
        }

        // Without this, a switched-off alert would stay at the head of the queue and
        // _executeWarning would call for it every frame. Removal happens only when this type is
        // the head.
        if( _isActive == false )
        {
            // 表示しない警告はキューから外す
            if( m_warningQueue.Count > 0 && m_warningQueue.Peek() == i_type )
                m_warningQueue.Dequeue();
            return;
        }

        // Set before the modal opens so that the next Update does not open a second one.
        IsWarning   = true;

        // 警告ダイアログ表示
        GameObject  _pfModal        = SingletonMonoBehaviour<GlobalObjects>.Instance.GetClonePrefab(GlobalObjects.GamePrefab.pfWarningModal);
                    // The flag is set on the object from GetClonePrefab before Instantiate, so the
                    // new instance starts with that value.
                    _pfModal.GetComponent<ModalWarning>().IsBackArea = _isBackArea;
        GameObject  _goModal        = Object.Instantiate( _pfModal );
        ModalWarning    _Modal      = _goModal.GetComponent<ModalWarning>();
        // Result carries the warning type, and the callback receives it back as its result
        // argument.
        _Modal.Result               = (int)i_type;
        _Modal.Text                 = _messageText;
        _Modal.IsUseCheckBox        = _isUseCheckBox;
        _Modal.Caption              = _captionText;
        if( i_callback != null )
        {
            // A caller-supplied callback replaces the default handling below. The checkbox save,
            // the dequeue, the timer restart and the IsWarning reset then do not run.
            _Modal.SetResultCallback( i_callback );
        }
        else
        {
            _Modal.SetResultCallback( ( ModalBase modal, int result )=>
            {
                // ダイアログ終了時は必ず呼ばれるので、ここでフラグを戻す
                bool    _isModalCheckBox = modal.GetComponent<ModalWarning>().IsUseCheckBox;
                bool    _isCheckBox = modal.GetComponent<ModalWarning>().CheckBoxValue;
                UserData    _UD = SingletonMonoBehaviour<GlobalObjects>.Instance.UD;
                // The checkbox exists only for AlertAnimalZero and AlertAnimalMax. Ticking it
                // turns that alert off in config and saves at once.
                if( _isModalCheckBox )
                {
                    if( _isCheckBox == true )
                    {
                        switch( (Warning)result )
                        {
                            case Warning.AlertAnimalZero:
                                _UD.data.conf.isAlertAnimalZero = false;
                                _UD.Modify                      = true;
                                _UD.SaveData();
                                break;
                            case Warning.AlertAnimalMax:
                                _UD.data.conf.isAlertAnimalMax = false;
                                _UD.Modify                     = true;
                                _UD.SaveData();
                                break;
                        }
                    }
                }

                //// 先頭キューを実行
                Warning nowType = m_warningQueue.Dequeue();
                // The Dequeue just above assumes that the modal being closed belongs to the queue
                // head.
                DebugUtility.Assert(nowType == (Warning)result, "先頭キューと違うものが再生されている");

                //  発動タイマーリセット
                long    _nowUT  = GameUtility.getNowUT();
                // A running timer (nonzero) is restarted from now, so the next alert waits the
                // full delay from the coroutine again. For example, tcBaitZero reset to 5000
                // allows the next bait alert only after 5180. A stopped timer stays at 0.
                switch( nowType )
                {
                    case Warning.AlertAnimalZero:
                        if( _UD.data.game.tcAnimalZero > 0L )
                        {
                            _UD.data.game.tcAnimalZero = _nowUT;
                        }
                        break;
                    case Warning.AlertAnimalMax:
                        if( _UD.data.game.tcAnimalMax > 0L )
                        {
                            _UD.data.game.tcAnimalMax = _nowUT;
                        }
                        break;
                    case Warning.AlertBaitZero:
                        if( _UD.data.game.tcBaitZero > 0L )
                        {
                            _UD.data.game.tcBaitZero = _nowUT;
                        }
                        break;
                }
                // Clearing this lets the next Update open the following queued warning.
                IsWarning = false;   // リリース
            } );
        }
    }

    //========================================================
    // ユニット個体追加
    //========================================================
    // 内部実体メソッド
    AddUnitReturn _AddUnit( string i_unitId, Camera i_Camera, long i_nowUT, bool i_isUseBait, 
        out Game.SaveData.UserUnitInfo o_UserUnitInfo, out Game.SaveData.UserUnitData o_UserUnitData, out Game.AssetUnitMaster.Data o_UnitMasterData )
    {
        // Records a new unit in save data only; no GameObject is created. Checks run in this
        // order: placement cap, unit info, unlocked state, bait, free slot. Each refusal returns
        // before anything is changed. On success the out values carry the kind's info, the filled
        // slot and the master data.
        UserData            _UserData       = SingletonMonoBehaviour<GlobalObjects>.Instance.UD;
        Vector3 _pos                        = Vector3.zero;
        o_UserUnitData                      = null;
        o_UserUnitInfo                      = null;
        o_UnitMasterData                    = null;

        int     _nowPut     = _UserData.GetPutCount();
        // 200 is the placement cap. _CalcBaitAndBorn and the AnimalMax timer below use the same
        // number.
        if( _nowPut >= 200 )
        {
            return AddUnitReturn.PutOverUnits;
        }

        //-----------------------
        // ユニットマスター検索
        //-----------------------
        Game.SaveData.UserUnitInfo 		_info = _UserData.GetUnitInfo( i_unitId );
        if( _info == null )
        {
            DebugUtility.Assert( false, "指定ユニットは存在しません" );
            return AddUnitReturn.NotFoundUnitData;
        }

        // チェック
        if( _info.have == false ) // ロックされている
        {
            return AddUnitReturn.LockedUnit;
        }
        else
        {
            // Bait is only compared here. It is subtracted further down, after every check has
            // passed.
            AssetUnitMaster.Data    _UnitMasterData = SingletonMonoBehaviour<GlobalObjects>.Instance.UM.GetData( i_unitId );
            if( i_isUseBait == true )
            {
                if( _UserData.Bait < _UnitMasterData.costBait )
                {
                    return AddUnitReturn.BaitLess;
                }
            }

            // A filled slot is one whose ofs is 0 or more. Every loop in this class skips slots
            // with negative ofs as empty.
            o_UserUnitData  = _UserData.GetUnitDataEmpty();
            if( o_UserUnitData == null )
            {
                DebugUtility.Assert( false, "ユニット配置の空きがない" );
                return AddUnitReturn.NotFoundEmpty;
            }
            o_UserUnitInfo        = _info;
            o_UnitMasterData      = _UnitMasterData;

            // 初期位置計算
            _pos                                    = GetNewItemPosition();

            // データの実体に情報をセットする
            o_UserUnitData.ofs                      = o_UserUnitInfo.ofs;
            o_UserUnitData.state                    = 0;
            // The first feeding falls due 1800 after i_nowUT. During catch-up, i_nowUT is the
            // replayed event time, so the schedule follows that moment rather than the real clock.
            // A deathTime of 0 means no starvation timer is running.
            o_UserUnitData.eatTime                  = i_nowUT + 1800L;
            o_UserUnitData.deathTime                = 0;
            o_UserUnitData.x                        = _pos.x;
            o_UserUnitData.y                        = _pos.y;


            // ベイトセット
            if( i_isUseBait == true )
            {
                // Catch-up births pass false here, so they never spend bait.
                _UserData.Bait  -= o_UnitMasterData.costBait;
            }

            // The first living unit of a kind starts that kind's breeding clock. For example, now
            // 10000 and bornTime 600 give the first birth at 10600. If units of this kind are
            // already alive, the existing schedule is kept.
            if( o_UserUnitInfo.aliveCount == 0 )     // 最初に出すタイマーセット
            {
                o_UserUnitInfo.putStartTime         = i_nowUT;
                o_UserUnitInfo.nextUpTime           = o_UserUnitInfo.putStartTime + o_UnitMasterData.bornTime;
            }
            // nowCount counts placed units, including meat. aliveCount counts living units only.
            // lib.allCounts counts every unit ever added and is what UnlockCheck compares against
            // collectNum.
            o_UserUnitInfo.nowCount++;
            o_UserUnitInfo.aliveCount++;
            o_UserUnitInfo.lib.allCounts++;

            // アンロックチェック
            if( UnlockCheck(i_unitId) > 0 )
            {
                // The coroutine reads this flag, clears it and queues one UnlockAnimal warning.
                _UserData.data.conf.isUnlockAnimals = true;
            }

            // 警告タイマー停止
            _UserData.data.game.tcAnimalZero    = 0;

            // 警告タイマー開始
            if( (_nowPut+1) >= 200 )
            {
                // _nowPut+1 is the count including this unit. For example, 199 placed become 200,
                // which starts the AnimalMax alert timer.
                _UserData.data.game.tcAnimalMax = GameUtility.getNowUT();
            }

            // Marks unsaved changes only. Callers decide when SaveData runs.
            _UserData.Modify    = true;
        }

        return AddUnitReturn.Success;
    }

    //========================================================
    /// <summary>
    /// アンロックチェック。
    /// </summary>
    /// <returns>The check.</returns>
    /// <param name="i_unitId">I unit identifier.</param>
    public int UnlockCheck( string i_unitId )
    {
        // Unlocks every locked kind whose three unlock conditions are met once i_unitId's
        // collection count has grown, and returns how many were unlocked. The first call for an id
        // scans all locked kinds for conditions naming it and caches the matches, or "none" when
        // there are none. Later calls use the cache.
        UnitMaster _Master                      = SingletonMonoBehaviour<GlobalObjects>.Instance.UM;
        UserData _UserData                      = SingletonMonoBehaviour<GlobalObjects>.Instance.UD;
        Game.SaveData.UserUnitInfo[] _info      = _UserData.data.game.userUnitInfo;

        // キャッシュチェック
        string[] _caches = m_unlockCache.GetValues(i_unitId);
        // キャッシュが存在しない
        if (_caches == null)
        {
            bool _found = false;
            // ロックされているすべてのユニットからアンロック候補をみつける
            // ユニット
            foreach (Game.SaveData.UserUnitInfo _i in _info)
            {
                // アンロックチェックしているのはアンロック不可の場合
                if (_i.have == true || _i.unitId == i_unitId)
                    continue;

                // マスターデータ取得
                AssetUnitMaster.Data _masterData = _Master.GetData(_i.unitId);
                // Each master entry is read as exactly three unlock conditions, at indices 0 to 2.
                for(int j = 0; j < 3; j++)
                {
                    if(i_unitId.Equals(_masterData.unlocks[j].unitId))
                    {
                        // Add appends to the key's value list, so several candidate kinds can pile
                        // up under one id.
                        m_unlockCache.Add(i_unitId, _i.unitId);
                        _found = true;
                        break;
                    }
                }
            }

            // 見つからないと、キャッシュにnoneを登録
            if (_found == false)
            {
                // The "none" entry stops later calls from rescanning when no locked kind depends
                // on this id.
                m_unlockCache.Add(i_unitId, "none");
            }
            _caches = m_unlockCache.GetValues(i_unitId);
        }

        // The collected total of the triggering kind, checked against its collectNum conditions.
        int nowCount = _UserData.GetUnitInfo(i_unitId).lib.allCounts;
        int allUnlockCounts = 0;
        foreach (string _name in _caches)
        {
            // ありえないだろうけど一応…
            if (_name.Equals("none"))
                break;

            // A cached candidate that has been unlocked some other way since caching is skipped by
            // the next check.
            SaveData.UserUnitInfo _currentInfo = _UserData.GetUnitInfo(_name);

            // すでに所持しているか、ロックの目的のユニットだった場合はスキップ
            if(_currentInfo.have == true || _currentInfo.unitId == i_unitId) 
                continue; 

            // マスターデータ取得
            AssetUnitMaster.Data _masterData = _Master.GetData(_name);
            // Counts met conditions; the first unmet condition breaks out. Only a count of 3
            // unlocks. For example, conditions (i_unitId, 5), ("null"), (B, 2) with allCounts 5
            // and B's allCounts 1 reach 2 and then break, so the kind stays locked.
            int _unlockCount = 0;
            for (int i = 0; i < 3; i++)
            {
                // 目的のアニマルであるか
                if (i_unitId.Equals(_masterData.unlocks[i].unitId))
                {
                    if (_masterData.unlocks[i].collectNum <= nowCount)
                    {
                        // 無事解除
                        _unlockCount++;
                    }
                    else
                    {
                        // 解除できない=コレクション数が足りない
                        break;
                    }
                }
                else if (_masterData.unlocks[i].unitId.Equals("null"))
                {
                    // nullは常にクリア
                    _unlockCount++;
                }
                else
                {
                    // 他のユニットが解除の条件の場合
                    SaveData.UserUnitInfo _info2 = _UserData.GetUnitInfo(_masterData.unlocks[i].unitId);
                    // nullは常にクリア
                    if (_info2 == null)
                    {
                        // A condition naming an id that has no user info counts as met, the same
                        // as "null".
                        _unlockCount++;
                        continue;
                    }

                    // ユニットのコレクションのアンロックできたら条件クリア
                    if (_masterData.unlocks[i].collectNum <= _info2.lib.allCounts)
                    {
                        _unlockCount++;
                    }
                    else
                    {
                        // 解除できない=コレクション数が足りない
                        break;
                    }
                }
            }

            // 成功したか
            if (_unlockCount == 3)
            {
                // Sets both have and unlocked and marks the data modified, but does not save.
                _currentInfo.have     = true;
                _currentInfo.unlocked = true;
                _UserData.Modify      = true;
                // Drops the whole cache entry, so the next call rebuilds it from the kinds still
                // locked. _caches is the array fetched earlier, so this loop still visits the
                // remaining candidates.
                m_unlockCache.Remove(i_unitId);
                allUnlockCounts++;
            }
        }

        // Each newly unlocked kind adds one.
        return allUnlockCounts;
    }

    /// <summary>
    /// Public wrapper around _AddUnit that reduces the result to true or false. Catch-up calls it
    /// with i_isInstantiate false so that only data is recorded. The live path creates the object
    /// and refreshes the header counts.
    /// </summary>
    public bool AddUnit( string i_unitId, long i_nowUT, bool i_isUseBait, bool i_isInstantiate )
    {
        Game.SaveData.UserUnitInfo  _UserUnitInfo;
        Game.SaveData.UserUnitData  _UserUnitData;
        Game.AssetUnitMaster.Data   _UnitMasterData;

        AddUnitReturn   _result = _AddUnit( i_unitId, MainCamera, i_nowUT, i_isUseBait, out _UserUnitInfo, out _UserUnitData, out _UnitMasterData );
        if( _result != AddUnitReturn.Success )
        {
            return false;
        }
        else
        {
            if( i_isInstantiate )
            {
                GameObject     _created    = _InstantiateUnit( _UnitMasterData, _UserUnitData, true );
                if( _created == null )
                {
                    return false;
                }
                // Marks the object as freshly born, as opposed to an object restored from save.
                _created.GetComponent<Unit>().IsBorn = true;
                UserData        _UserData   = SingletonMonoBehaviour<GlobalObjects>.Instance.UD;
                UIHeader.UnitNum            = _UserData.GetPutCount();
                UIHeader.Bait               = _UserData.Bait;
            }
        }

        return true;
    }

    /// <summary>
    /// Recreates the object for an already filled save slot. Counts and bait stay unchanged.
    /// </summary>
    public bool AddUnit( Game.SaveData.UserUnitData i_UnitData )
    {
        UserData        _UserData   = SingletonMonoBehaviour<GlobalObjects>.Instance.UD;
        Game.SaveData.UserUnitInfo[] _unitInfo  = _UserData.data.game.userUnitInfo;

        // ofs indexes userUnitInfo, so it must fall inside that array before the lookup below.
        DebugUtility.Assert( i_UnitData.ofs >= 0 && i_UnitData.ofs < _unitInfo.Length, "不正なデータです" );

        Game.AssetUnitMaster.Data   _UnitMasterData = SingletonMonoBehaviour<GlobalObjects>.Instance.UM.GetData( _unitInfo[i_UnitData.ofs].unitId );

        GameObject     _created = _InstantiateUnit( _UnitMasterData, i_UnitData, false );
        UIHeader.UnitNum        = _UserData.GetPutCount();

        return _created != null;
    }

    public void RestartPlay()
    {
        //------------------------------
        // ゲットの遅れ分計算
        //------------------------------
        _CalcBaitAndBorn();
        // Persists the state after catching up on the offline time.
        SingletonMonoBehaviour<Game.GlobalObjects>.Instance.UD.SaveData();
    }

    // プレイデータの初期ロード
    public bool LoadGamePlayData()
    {
        // Applies saved volumes, recreates objects for filled slots and shows coin and bait.
        // Always returns true.
        UserData        _UserData       = SingletonMonoBehaviour<GlobalObjects>.Instance.UD;
        SaveData.UserConfig _conf           = _UserData.data.conf;

        // BGMとSEの音量をロード
        SingletonMonoBehaviour<GlobalObjects>.Instance.BGM.Volume   = _conf.volumeBgm;
        SingletonMonoBehaviour<GlobalObjects>.Instance.SE.Volume    = _conf.volumeSe;
        // VOICE takes the SE volume; there is no separate voice setting here.
        SingletonMonoBehaviour<GlobalObjects>.Instance.VOICE.Volume = _conf.volumeSe;


        // 配置生物表示
        foreach( Game.SaveData.UserUnitData _UnitData in _UserData.data.game.userUnitData )
        {
            // Meat-state units keep ofs 0 or more, so their objects are recreated too. Only slots
            // freed by Dead are skipped.
            if( _UnitData.ofs >= 0 )    //  ユニットアニマル情報ロード
            {
                AddUnit( _UnitData );
            }
        }


        //------------------------------
        // リソース数ロード
        //------------------------------
        UIHeader.Coin       = _UserData.Coin;
        UIHeader.Bait       = _UserData.Bait;

        return true;
    }

    /// <summary>
    /// Returns -1002 when bait is already at the 5000 cap, -1001 when coin is short, and 0 after
    /// buying. Bait is clamped after adding. For example, 4800 plus addBait 500 gives 5000, and the
    /// full coin price is still charged.
    /// </summary>
    public int BuyBait( AssetUnitMaster.Data i_AssetUnitMaster )
    {
        UserData        _UserData       = SingletonMonoBehaviour<GlobalObjects>.Instance.UD;
        if( _UserData.Bait >= 5000 )
            return -1002;

        if( _UserData.Coin < i_AssetUnitMaster.coin )
            return -1001;

        _UserData.Bait  += i_AssetUnitMaster.addBait;
        if( _UserData.Bait > 5000 )
            _UserData.Bait  = 5000;

        _UserData.SubCoin( i_AssetUnitMaster.coin );

        // The header can be missing from the active scene's UI, in which case UIHeader returns
        // null.
        if( UIHeader != null )
        {
            UIHeader.Coin   = _UserData.Coin;
            UIHeader.Bait   = _UserData.Bait;
        }

        // Saves immediately so the purchase is not lost.
        SingletonMonoBehaviour<GlobalObjects>.Instance.UD.Modify	= true;
        SingletonMonoBehaviour<GlobalObjects>.Instance.UD.SaveData();
        return  0;
    }

    //--------------------------------------------------------
    // ユニット追加
    //--------------------------------------------------------
    public int BuyAnimal( AssetUnitMaster.Data i_AssetUnitMaster )
    {
        // Returns -1001 when coin is short and 0 after unlocking the kind by setting have. It
        // returns -1 when the kind is already owned.
        UserData        _UserData       = SingletonMonoBehaviour<GlobalObjects>.Instance.UD;
        if( _UserData.Coin < i_AssetUnitMaster.coin )
            return -1001;

        _UserData.SubCoin( i_AssetUnitMaster.coin );

        if( UIHeader != null )
        {
            UIHeader.Coin       = _UserData.Coin;
        }

        // アニマル解放
        Game.SaveData.UserUnitInfo _info = SingletonMonoBehaviour<GlobalObjects>.Instance.UD.GetUnitInfo(
                                                        i_AssetUnitMaster.unitId );
        if( _info.have == false )
        {
            _info.have  = true;
        }
        else
        {
            return -1;
        }

        SingletonMonoBehaviour<GlobalObjects>.Instance.UD.Modify    = true;
        SingletonMonoBehaviour<GlobalObjects>.Instance.UD.SaveData();
        return  0;
    }

    ///////////////////////////////////////
    // ユニットオブジェクト表示
    ///////////////////////////////////////
    GameObject _InstantiateUnit( AssetUnitMaster.Data i_mstData, Game.SaveData.UserUnitData i_UnitData, bool i_isBorn )
    {
        // z takes the y value, so depth follows vertical position on the field.
        Vector3 _pos    = new Vector3( i_UnitData.x, i_UnitData.y, i_UnitData.y );
        // ユニット生成
        Object _prefab        = Resources.Load( "Prefabs/Items/" + i_mstData.resId );
        GameObject _created   = Instantiate( _prefab, _pos, Quaternion.identity ) as GameObject;
        // Placed under FarmBg so that units move with the background object.
        _created.transform.parent = BGObj.transform;
        Unit    _Unit   = _created.GetComponent<Unit>();
        // The Unit keeps a reference to the save slot itself. Later changes write into save data
        // directly, and _ActionUnitToMeat finds objects by comparing this reference.
        _Unit.SaveUnitData  = i_UnitData;
        return _created;
    }

    // ユニットのデータ更新
    public void UpdateUnitData( Game.SaveData.UserUnitData i_UnitData, Vector3 i_pos, Unit.State i_state )
    {
        // Applies a unit's new position and state to save data and keeps the per-kind counts in
        // step. Vector3.zero means "keep position". Meat moves a living unit to meat; Dead
        // disposes of the unit and frees its slot.
        SaveData.UserUnitInfo       _info       = SingletonMonoBehaviour<GlobalObjects>.Instance.UD.GetUnitInfo( i_UnitData );

        // A unit standing exactly at the origin cannot have its position stored, because zero is
        // read as "no change".
        if( i_pos != Vector3.zero ) //  座標更新
        {
            i_UnitData.x    =  i_pos.x;
            i_UnitData.y    =  i_pos.y;
        }

        // 状態設定
        switch( i_state )
        {
            case Unit.State.Meat:   // 肉状態
                //           出ていないことが耐え難いエラー                                        生きてないアニマルのEatタイマーが動いてはいけない
                DebugUtility.Assert( (i_UnitData.state < (int)Unit.State.Dead), "既に生きてない奴に対しての肉認定+(" + i_UnitData.ofs + ":" + i_UnitData.state + ")" );
                DebugUtility.Assert( (_info.aliveCount > 0), "数の不一致(aliveCount) : " + _info.aliveCount );
                _info.aliveCount--;
                _info.lib.meatCounts++;
                i_UnitData.state            = (int)i_state;

                // The AnimalZero alert timer starts only when this kind and all kinds together
                // have no living units left.
                if( _info.aliveCount == 0 && SingletonMonoBehaviour<GlobalObjects>.Instance.UD.GetAliveCount() == 0 )
                {
                    SingletonMonoBehaviour<GlobalObjects>.Instance.UD.data.game.tcAnimalZero    = GameUtility.getNowUT();
                }

                SingletonMonoBehaviour<GlobalObjects>.Instance.UD.Modify    = true;
                break;
            case Unit.State.Dead:    // つまり廃棄扱い
                //           出ていないことが耐え難いエラー
                DebugUtility.Assert( i_UnitData.ofs >=0, "既に生きてない奴に対しての死亡設定+(" + i_UnitData.ofs + ":" + i_UnitData.state + ")" );
                DebugUtility.Assert( (_info.nowCount > 0), "数の不一致(nowCount) : " + _info.nowCount );
                DebugUtility.Assert( (_info.nowCount >= _info.aliveCount), "数の不一致(aliveCount > nowCount)" );
                // Disposal lowers the placed count, so the field is below the cap again and the
                // AnimalMax timer is stopped.
                _info.nowCount--;
                // 警告タイマー停止
                SingletonMonoBehaviour<GlobalObjects>.Instance.UD.data.game.tcAnimalMax = 0;

                // ofs -1 marks the slot free for every loop in this class.
                i_UnitData.ofs          = -1;
                i_UnitData.state        = 0;
                SingletonMonoBehaviour<GlobalObjects>.Instance.UD.Modify    = true;
                break;
            // These states change no counts; only the position update above applies.
            case Unit.State.None:   // 元に戻す
            case Unit.State.Idle:
            case Unit.State.Move:
            case Unit.State.Init:
                break;
        }    
    }

    //--------------------------------------------------------
    //  プロパティ
    //--------------------------------------------------------
    //========================================================
    /// <summary>
    ///   使用しているシーン情報設定	.
    /// </summary>
    /// <value>The active scene.</value>
    public SceneBase ActiveScene
    {
        get
        {
            return m_mainScene;
        }

        set
        {
            m_mainScene = value;
        }
    }

    public Camera MainCamera
    {
        get
        {
            // The camera is looked up by the name "Main Camera" on first use and cached
            // afterwards.
            if( m_mainCamera == null )
            {
                m_mainCamera = GameObject.Find( "Main Camera" ).GetComponent<Camera>();
            }

            return m_mainCamera;
        }
    }

    //========================================================
    /// <summary>
    /// プレイヤー新規アイテム配置位置取得
    /// </summary>
    public Vector3  GetNewItemPosition()
    {
		// Placement is decided by FarmBg.
		return FarmBG.PutRandomPos;
    }

    //========================================================
	/// <summary>
    /// SceneStartのUIHeader
    /// </summary>
    public MainHeader UIHeader
    {
        get
        {
            // Searched in ActiveScene.UI on every access, not cached. Returns null when the object
            // is absent.
            GameObject  _header = GameExtention.FindChild( ActiveScene.UI, "MainHeader" );
            return ( _header == null ) ? null : _header.GetComponent<MainHeader>();
        }
    }

	//========================================================
    /// <summary>
    /// SceneStartのMainMenu
    /// </summary>
    public MainMenu UIMainMenu
    {
        get
        {
            // Same lookup as UIHeader, for the object named "MainMenu".
            GameObject  _menu = GameExtention.FindChild( ActiveScene.UI, "MainMenu" );
            return ( _menu == null ) ? null : _menu.GetComponent<MainMenu>();
        }
    }


    ///////////////////////////////////////
    /// ロード
    ///////////////////////////////////////
    public void CreateMainMenu()
    {
        // Creates the menu only when none exists. menuLayoutType 0 picks the MainMenu prefab; any
        // other value picks MainMenuR.
        if(GameExtention.FindChild(ActiveScene.UI, "MainMenu")==null)
        {
            GameObject menu;
            if(SingletonMonoBehaviour<GlobalObjects>.Instance.UD.data.conf.menuLayoutType == 0)
            {
                menu = Instantiate(Resources.Load("Data/NGUI/Prefabs/00_common/MainMenu")) as GameObject;
            }
            else
            {
                menu = Instantiate(Resources.Load("Data/NGUI/Prefabs/00_common/MainMenuR")) as GameObject;
            }
            // Unity names an instance after its prefab plus "(Clone)". Renaming it lets the name
            // lookups find it.
            if(menu!=null)
                menu.name="MainMenu";
        }
    }

    public void DeleteMainMenu()
    {
        // Removes the menu through NGUITools if it exists; otherwise does nothing.
        GameObject  _goMenu       = GameExtention.FindChild(ActiveScene.UI, "MainMenu");
        if( _goMenu != null )
        {
            NGUITools.Destroy(_goMenu);
            _goMenu = null;
        }
    }


    // 「FarmBg」ゲームオブジェクト
    public GameObject BGObj
    {
        get
        {
            // Unity's null check also covers a destroyed object, so the object is looked up again
            // after FarmBg is replaced.
            if( m_bgObject == null )
            {
                m_bgObject = GameObject.Find("FarmBg");
            }
            return m_bgObject;
        }
    }

    // 「FarmBg」ゲームオブジェクトのスクリプト
    public FarmBg FarmBG
    {
        get
        {
            // GetComponent runs on every access; the component is not cached.
            return BGObj.GetComponent<FarmBg>();
        }
    }


    //////////////////////////////////////////////
    // ベイト＆ボーン時間計算
    //////////////////////////////////////////////
    bool _CalcBaitAndBorn()
    {
        // Replays elapsed time in order. First it gathers birth events per kind from nextUpTime
        // every bornTime, each followed by feeding events, and feeding events for living units
        // from their eatTime. It then sorts them and applies each one, and finally moves every due
        // nextUpTime past now. Returns true only if a unit was born or starved.
        UnitMaster      _UnitMaster     = SingletonMonoBehaviour<GlobalObjects>.Instance.UM;
        UserData        _UserData       = SingletonMonoBehaviour<GlobalObjects>.Instance.UD;
        Game.SaveData.UserGame  _udGame = _UserData.data.game;
        long            _nowUT          = GameUtility.getNowUT();
        List<_BBNode>   _BBList         = new List<_BBNode>();
        int				_nowPut			= _UserData.GetPutCount();
        foreach( SaveData.UserUnitInfo _info in _udGame.userUnitInfo )
        {
            // Kinds with no living units or no birth due yet produce no events.
            if( _info.aliveCount == 0 || _nowUT < _info.nextUpTime )
            {
                continue;
            }

            Game.AssetUnitMaster.Data _data = _UnitMaster.GetData( _info.unitId );
            long _from = _info.nextUpTime;
            // The per-kind counter starts from the current placed count. For example, with 198
            // placed, each kind generates at most 2 birth events.
            int _tmpPut	= _nowPut;
            while( _nowUT > _from )
            {
                _BBNode _node = new _BBNode();
                _node.UT        = _from;
                _node.TYPE      = _BBNode.TypeBorn;
                _node.pINFO     = _info;
                _node.pMAST     = _data;
                _BBList.Add( _node );

                // ベイトデータ追加
                long _baitFrom = _from + 1800L;
                // Each birth's feeding events are limited by the bait held now. For example, bait
                // 10 and costBait 3 allow events at +1800, +3600 and +5400 (10, 7 and 4 cover the
                // cost; 1 does not), if those fall before now.
                int _baitTmp = _UserData.Bait;
				for( ; _baitTmp >= _data.costBait && _nowUT > _baitFrom ; _baitFrom += 1800L, _baitTmp -= _data.costBait )
                {
                    _node = new _BBNode();
                    _node.UT        = _baitFrom;
                    _node.TYPE      = _BBNode.TypeBait;
                    _node.pINFO     = _info;
                    _node.pMAST     = _data;
                    _BBList.Add( _node );
                }

				_from	+= _data.bornTime;

				if( (++_tmpPut) >= 200 ) break;
            }
        }
        // Living units already placed get feeding events every 1800 from their eatTime for as long
        // as the bait would cover them.
        foreach( SaveData.UserUnitData _data in _udGame.userUnitData )
        {
			// 空き
            if( _data.ofs < 0 || _data.state >= (int)Unit.State.Dead )
            {
                continue;
            }
            Game.SaveData.UserUnitInfo  _in     = _udGame.userUnitInfo[_data.ofs];
            Game.AssetUnitMaster.Data   _data2  = _UnitMaster.GetData( _in.unitId );
            // ベイトデータ追加
            long _from = _data.eatTime;
            int _bait = _UserData.Bait;
            for( ; _bait >= _data2.costBait && _nowUT > _from; _from += 1800L, _bait -= _data2.costBait )
            {
                _BBNode _node = new _BBNode();
                _node.UT        = _from;
                _node.TYPE      = _BBNode.TypeBait;
                _node.pINFO     = _in;
                _node.pMAST     = _data2;
                _BBList.Add( _node );
            }
        }

        // Sorted by time; at equal times feeding comes before birth.
        _BBList.Sort( _BBCompare );

        bool    _result      = false;
        bool    _isChanged   = false;
        bool _bornFlag       = true;
        // Births are off from the start when the field is already at the cap.
        bool _putFlag        = ( _nowPut < 200);
		int		_put	= _nowPut;
        // The working bait balance. It may go negative and is written back, clamped to 0, at the
        // end.
        int _tmpBait    = _UserData.Bait;
        foreach( var _BBNode in _BBList )
        {
            long _UT = _BBNode.UT;
            // ベイトチェック
            if( _bornFlag == true && _BBNode.TYPE == _BBNode.TypeBait )
            {	// ベイトの計算
				int _goneCount	= 0;
				int _ofs		= -1;
                foreach( Game.SaveData.UserUnitData _data in _udGame.userUnitData )
                {
					_ofs++;
					// 空き
                    if( _data.ofs < 0 || _data.state >= (int)Unit.State.Dead )
                    {
                        continue;
                    }
                    Game.SaveData.UserUnitInfo  _in     = _udGame.userUnitInfo[_data.ofs];
                    Game.AssetUnitMaster.Data   _data2  = _UnitMaster.GetData( _in.unitId );
					// 死んでるか
					if( 0 < _data.deathTime && _UT >= _data.deathTime && _tmpBait < _data2.costBait )
					{
						UpdateUnitData( _data, Vector3.zero, Unit.State.Meat );
                        _in.lib.deathCounts++;	//追加
                        _result     = true;
                        _isChanged  = true;
					}
					else
					{
						// Counts units still alive at this event. If none are left, feeding and
						// breeding both stop.
						_goneCount++;
						// 食べ時はとっくに過ぎているか
						if( _UT < _data.eatTime  ) continue;

						// 食べられるか経過時間で判断
						_tmpBait	-= _data2.costBait;
						if( _tmpBait < 0 )
						{	// 死体記録あってないはずだが・・
							// The grace timer starts only once, counted from the missed meal. For
							// example, eatTime 1000 gives deathTime 73000. A later successful meal
							// clears it.
							if( _data.deathTime == 0 )
							{	// 放置タイマー（２０時間）
								_data.deathTime = _data.eatTime + 72000L;
							}
						}
						else
							_data.deathTime = 0;

						// ベイトに使ったタイマーを更新する
						_data.eatTime	+= 1800L;
                        _result         = true;
					}
				}
				if( _goneCount == 0 )
				{
					_bornFlag	= false;
					_putFlag	= false;
				}
            }
            else if( _putFlag == true && _BBNode.TYPE == _BBNode.TypeBorn )
            {	// ボーンの計算
                // A birth needs enough bait for one portion of its kind but does not spend it.
                if( _tmpBait < _BBNode.pMAST.costBait )     continue;		// 足りないので産ませない
				// A negative balance or a full field turns births off for the rest of the replay.
				if( _tmpBait < 0 || _put >= 200 )	_putFlag = false;
				else
				{
	              	// The birth is recorded at the event time, so the newborn's first meal and its
	              	// kind's timers follow that moment. No object is created.
	              	if( AddUnit( _BBNode.pINFO.unitId, _BBNode.UT, false, false ) == true )
                    {
					    _put++;
					    _result             = true;
                        _isChanged          = true;
                    }
				}
            }

			// Stops early once neither feeding nor births can happen any more.
			if( _putFlag == false && _bornFlag == false ) break;
        }

        // Also advances kinds whose births were skipped for bait or the cap, so no schedule stays
        // in the past. Kinds that lost all living units during the replay are skipped.
        foreach( Game.SaveData.UserUnitInfo _info in _udGame.userUnitInfo )
        {
            // 何もなかったやつを次回に更新しておく。
            if( _info.aliveCount == 0 || _nowUT < _info.nextUpTime )
            {
                continue;
            }

            Game.AssetUnitMaster.Data   _data   = _UnitMaster.GetData( _info.unitId );
            // Moves nextUpTime on by whole bornTimes to the first birth not replayed. Example:
            // bornTime 600, nextUpTime 1000, now 2300: births at 1000, 1600, 2200, next 2800.
            _info.nextUpTime    += (_nowUT - _info.nextUpTime + _data.bornTime - 1) / _data.bornTime * _data.bornTime;
            _result             = true;
        }

        if( _result == true )
        {
            // Bait is written back only when something changed.
            _UserData.Bait  = (_tmpBait>=0)?_tmpBait:0;
            _UserData.Modify    = _result;
        }

		// Plain feeding sets _result but not this value.
		return _isChanged;
    }

    //////////////////////////////////////////////
    // ベイトタイマー計算
    //////////////////////////////////////////////
    void _ExecuteBait( UnitMaster i_UnitMaster, UserData i_UserData, long i_nowUT, System.Action<SaveData.UserUnitData> i_meatAction=null )
    {
        // Feeding pass for the current time, run each second. Each living unit with a meal due
        // eats one portion, or starts its grace timer if bait is short. Starved units become meat,
        // and i_meatAction, when given, updates their object.
        Game.SaveData.UserGame  _udGame     = i_UserData.data.game;
        int                     _tmpBait    = i_UserData.Bait;
        int     _ofs    = 0;
        bool    _result = false;

        foreach( Game.SaveData.UserUnitData _data in _udGame.userUnitData )
        {
            _ofs++;
            // 空き
            if( _data.ofs < 0 || _data.state >= (int)Unit.State.Dead )
            {
                continue;
            }
            Game.SaveData.UserUnitInfo  _in     = _udGame.userUnitInfo[_data.ofs];
            Game.AssetUnitMaster.Data   _data2  = i_UnitMaster.GetData( _in.unitId );
            // 死んでるか
            if( 0 < _data.deathTime && i_nowUT >= _data.deathTime && _tmpBait < _data2.costBait )
            {
                UpdateUnitData( _data, Vector3.zero, Unit.State.Meat );
                _in.lib.deathCounts++;
                if( i_meatAction != null )
                {
                    // The coroutine passes _ActionUnitToMeat so that the visible object switches
                    // state.
                    i_meatAction( _data );
                }
                _result = true;
            }
            else
            {
                // 食べ時はとっくに過ぎているか
                if( i_nowUT < _data.eatTime  )  continue;

                // 食べられるか経過時間で判断
                _tmpBait    -= _data2.costBait;
                // Deducts even when the result goes negative. A negative balance means this unit
                // went unfed.
                if( _tmpBait < 0 )
                {
					if( _data.deathTime == 0 )
					{	// 放置タイマー（２０時間）
						_data.deathTime = _data.eatTime + 72000L;
					}
                }
                else
                    _data.deathTime = 0;

                // ベイトに使ったタイマーを更新する
                _data.eatTime   += 1800L;
                // eatTime moves by only 1800 per pass. A unit that is several meals behind catches
                // up one meal per second.
                _result         = true;
            }
        }
        // Written on every call, clamped at 0.
        i_UserData.Bait   = (_tmpBait>=0)?_tmpBait:0;
        if( _result == true )
        {
            i_UserData.Modify   = _result;
            UIHeader.Bait       = i_UserData.Bait;
            // The BaitZero alert timer starts only when the balance lands exactly on 0 and no
            // timer is already running.
            if( _tmpBait == 0 )
            {
                if( _udGame.tcBaitZero == 0 )
                _udGame.tcBaitZero  = GameUtility.getNowUT();
            }
        }
    }

    //////////////////////////////////////////////
    // ボーンタイマー計算
    //////////////////////////////////////////////
    void _ExecuteBorn( UnitMaster i_UnitMaster, UserData i_UserData, long i_nowUT, bool i_isInstantiate )
    {
        // Births for the current time. A kind whose cost the bait cannot cover loses one birth
        // period. Otherwise units are added until its clock passes now. _tmpBait is read once, and
        // births do not spend bait.
        Game.SaveData.UserGame  _udGame     = i_UserData.data.game;
        int                     _tmpBait    = i_UserData.Bait;

        // ボーンタイマー計算
        foreach( Game.SaveData.UserUnitInfo _info in _udGame.userUnitInfo )
        {
            if( _info.aliveCount == 0 ||  i_nowUT < _info.nextUpTime )
            {
                continue;
            }
            Game.AssetUnitMaster.Data   _data   = i_UnitMaster.GetData( _info.unitId );

            // チェックだけ
            if( _tmpBait < _data.costBait )
            {   // ベイトが足りない
                // Skips one period per call. A kind far behind moves forward one period each
                // second.
                _info.nextUpTime    += _data.bornTime;
                i_UserData.Modify   = true;
            }
            else
            {
                // 現在時間に追いつくまでベイトがもつ限り出し続ける
                while( i_nowUT > _info.nextUpTime )
                {
                    // The result is not checked, so the clock advances even when the cap or a
                    // missing slot refuses the birth.
                    AddUnit( _info.unitId, i_nowUT, false, i_isInstantiate );

                    _info.nextUpTime    += _data.bornTime;
                    i_UserData.Modify   = true;
                }
            }
        }
    }

	// コルーチン
	IEnumerator _CoroutineExecute()
    {
        // Runs until stopped, once a second. Feeding comes before births so that the bait check
        // for births sees the balance after meals. Alerts are queued only while IsTitleDisp is
        // true and no modal is open. A random cry plays every 15 to 19 seconds, and a failed store
        // start-up is reported once.
        UserData    _UserData   = SingletonMonoBehaviour<GlobalObjects>.Instance.UD;
        UnitMaster  _UnitMaster = SingletonMonoBehaviour<GlobalObjects>.Instance.UM;

        // The int overload's upper bound is exclusive, so the first cry comes after 1 to 19 ticks.
        int     _crySecCount    = UnityEngine.Random.Range( 1, 20 );


        while(true)
        {
            yield return new WaitForSeconds(1f);

            //------------------------------
            // ベイト＆ボーン時間計算
            //------------------------------
            long    _nowUT  = GameUtility.getNowUT();
            _ExecuteBait( _UnitMaster, _UserData, _nowUT, _ActionUnitToMeat );

            // 生き物生成
            _ExecuteBorn( _UnitMaster, _UserData, _nowUT, true );


            // ポップアップ表示
            if( SingletonMonoBehaviour<GlobalObjects>.Instance.IsTitleDisp == true )    // ゲームシーンのみ
            {
                // モーダル表示中は表示させない
                if( false == ModalBase.IsOnModal() )
                {
                    // Alerts fire 90 (no animals), 30 (field full) and 180 (no bait) after their
                    // timers start. ShowWarning drops the repeats from later ticks.
                    if( _UserData.data.game.tcAnimalZero > 0
                        && _UserData.data.game.tcAnimalZero+90L < _nowUT )
                    {
                        ShowWarning( Warning.AlertAnimalZero );
                    }
                    if( _UserData.data.game.tcAnimalMax > 0
                        && _UserData.data.game.tcAnimalMax+30L < _nowUT )
                    {
                        ShowWarning( Warning.AlertAnimalMax );
                    }
                    if( _UserData.data.game.tcBaitZero > 0
                        && _UserData.data.game.tcBaitZero+180L < _nowUT )
                    {
                        ShowWarning( Warning.AlertBaitZero );
                    }

                    // Clearing the flag first means each unlock raises one warning.
                    if( _UserData.data.conf.isUnlockAnimals == true )
                    {
                        _UserData.data.conf.isUnlockAnimals    = false;
                        _UserData.Modify                            = true;
                        ShowWarning( Warning.UnlockAnimal );
                    }
                }
            }

            if( --_crySecCount < 0 )
            {
                Game.AssetUnitMaster.Data   _info;
                // The array is sized for every kind, but only living kinds with a usable seName
                // are stored; _i counts the stored entries. A seName of "null" counts as none.
                string[]    _s  = new string[_UserData.data.game.userUnitInfo.Count()];
                int         _i  = 0;
                foreach( Game.SaveData.UserUnitInfo _UserUnitInfo in _UserData.data.game.userUnitInfo )
                {
                    if( _UserUnitInfo.aliveCount == 0 )
                        continue;

                	_info	= _UnitMaster.GetData( _UserUnitInfo.unitId );
                    if( _info.seName.Length > 0 && _info.seName != "null" )
                    {
                        _s[_i++]    = _info.seName;
                    }
                }
                if( _i > 0 )
                {
                    if( _i == 1 )   SingletonMonoBehaviour<GlobalObjects>.Instance.VOICE.Play(_s[0]);
                    else            SingletonMonoBehaviour<GlobalObjects>.Instance.VOICE.Play(_s[UnityEngine.Random.Range(0,_i)]);
                }
                // The int overload's upper bound is exclusive, so the next cry comes after 15 to
                // 19 ticks.
                _crySecCount  = UnityEngine.Random.Range(15,20);
            }

            // ストアの初期化に失敗している場合、警告ダイアログ表示
            if( SingletonMonoBehaviour<GlobalObjects>.Instance.IsPurchaserCheck == false && _UserData.PurchaserState != UserData.PurchaserStateNo.NonInitialize )
            {
                SingletonMonoBehaviour<GlobalObjects>.Instance.IsPurchaserCheck	= true;

                switch(_UserData.PurchaserState)
                {
                    // 初期化失敗の特殊ルート
                    case UserData.PurchaserStateNo.InitializeFailed:
                        ShowWarning(Warning.ErrorNetwarkInit);
                        break;
                };
            }
        }
    }

    // コルーチン
    IEnumerator _CheckTitleBack()
    {
        // Waits frame by frame until IsNoTitleBack turns false, then changes to SceneStart once.
        while (true)
        {
            yield return null;
            if(SingletonMonoBehaviour<GlobalObjects>.Instance.IsNoTitleBack == false)
            {
                // 背景アリーナが表示完了したらインゲームまでを表示
                SingletonMonoBehaviour<GlobalObjects>.Instance.ChangeScene("SceneStart", null);
                break;
            }
        }
    }

    // 備忘録的メソッド
    void _ActionUnitToMeat( SaveData.UserUnitData i_UserUnitData )
    {
        // Searches all objects tagged "Item" for the one whose Unit holds this exact slot
        // reference, and sets it to Kill with false. The swipe path passes true instead.
        GameObject[]    _goArray    = GameObject.FindGameObjectsWithTag( "Item" );
        foreach( GameObject  _go in _goArray )
        {
            Unit        _unit       = _go.GetComponent<Unit>();
            if( _unit != null )
            {
                if( _unit.SaveUnitData == i_UserUnitData )
                {
                    _unit.SetState( Unit.State.Kill, false );
                    break;
                }
            }
        }
    }

	void OnEnable()
    {
        if(IsCoroutine == true)
        {
            StartSimulation();
        }
        // Clears only the modal flag. Queued warnings stay queued and open on the next Update.
        IsWarning   = false;
    }

	void OnDisable()
    {
        // Unsubscribes the swipe handler and stops the coroutine so that no ticks run while
        // disabled.
        IsSwipe     = false;
        StopSimulation();
    }

	void Update()
	{
		// Runs every frame so that a queued warning opens as soon as the previous one closes.
		_executeWarning();
	}

    //////////////////////////////////////////////
    // Pause時にシミュレーションを休ませる
    //////////////////////////////////////////////
    void OnApplicationPause( bool pauseStatus )
    {
        // When pausing, the simulation stops and data is saved. On resume, any kind with a birth
        // due sends the game to SceneStart without catching up here. Otherwise the elapsed time is
        // replayed, the data saved and the simulation restarted.
        if( IsCoroutine == true )
        {
            if( pauseStatus == true )
            {
                StopSimulation();
                IsSwipe     = false;
                SingletonMonoBehaviour<Game.GlobalObjects>.Instance.UD.SaveData();
            }
            else
            {
                //------------------------------
                // アニマル時間チェック
                //------------------------------
                long    _nowUT          = GameUtility.getNowUT();
                bool    _backTitle  = false;
                foreach( SaveData.UserUnitInfo _info in SingletonMonoBehaviour<Game.GlobalObjects>.Instance.UD.data.game.userUnitInfo )
                {
                    if( _info.aliveCount == 0 || _nowUT < _info.nextUpTime )
                    {
                        continue;
                    }

                    // バックタイトルコルーチン開始
                    if( SingletonMonoBehaviour<Game.GlobalObjects>.Instance.IsNoTitleBack == true )
                    {
                        // Leaving here keeps the simulation stopped and swipes off until the scene
                        // changes.
                        StartCoroutine( "_CheckTitleBack" );
                        return;
                    }
                    _backTitle  = true;
                    break;
                }

                //------------------------------
                // バックタイトルするか
                //------------------------------
                if( _backTitle == true )
                {
                    // 表示（背景表示完了したときに強制追い出し）
                    SingletonMonoBehaviour<Game.GlobalObjects>.Instance.IsTitleDisp = false;
                    // IsTitleDisp is cleared first, which also keeps the coroutine's alert block
                    // inactive.
                    SingletonMonoBehaviour<Game.GlobalObjects>.Instance.ChangeScene( "SceneStart", null );
                    return;
                }


                //------------------------------
                // ゲットの遅れ分計算
                //------------------------------
                _CalcBaitAndBorn();
                SingletonMonoBehaviour<Game.GlobalObjects>.Instance.UD.SaveData();

                // Swipe is turned back on only after the catch-up and save.
                StartSimulation();
                IsSwipe     = true;
            }
        }
    }

    //========================================================
    /// <summary>
    /// コルーチン開始命令。
    /// </summary>
    public void StartSimulation()
    {
        // Starts the coroutine by name. StopCoroutine with a string can only stop coroutines
        // started with a string.
        if( m_isStartCoroutine == false )
        {
            m_isStartCoroutine  = true;
            StartCoroutine( "_CoroutineExecute" );
        }
    }

    //========================================================
    /// <summary>
    /// コルーチン停止命令。
    /// </summary>
    public void StopSimulation()
    {
        // Clearing the guard lets a later StartSimulation start the coroutine again.
        m_isStartCoroutine  = false;
        StopCoroutine( "_CoroutineExecute" );
    }

    //========================================================
    /// <summary>
    /// スワイプイベント。
    /// </summary>
    /// <param name="sender">Sender.</param>
    /// <param name="e">E.</param>
    private void _OnSwipe( object sender, CustomInputEventArgs e )
    {
        // Ignored while a modal is open or the title is not displayed.
        if( ModalBase.IsOnModal() == true || SingletonMonoBehaviour<Game.GlobalObjects>.Instance.IsTitleDisp == false )
            return;

        int layerMask = LayerMask.GetMask( "ITEM" );
        // Converts the touch into world space for the 2D physics queries below.
        Vector3 _touchPos   = MainCamera.ScreenToWorldPoint( e.Input.ScreenPosition );

        // タップ地点にあるアイテムを殺して肉にする
        Collider2D coll = Physics2D.OverlapCircle( _touchPos, 0.2f, layerMask );
        // A circle test of radius 0.2 checks for any ITEM collider. A short 0.25 ray then collects
        // every ITEM collider along it, so overlapping units are all hit.
        if( coll )
        {
            RaycastHit2D[]  _hits   = Physics2D.RaycastAll( _touchPos, new Vector2(0.0f, -0.05f),
                                                            0.25f, layerMask );
            if( _hits.Length > 0 )
            {
                foreach( RaycastHit2D _hit in _hits )
                {
                    Unit        _unit   = _hit.collider.gameObject.GetComponent<Unit>();
                    // Every hit collider is expected to carry a Unit.
                    _unit.SetState( Unit.State.Kill, true );
                }
            }
        }
    }

	//////////////////////////////////////////////
	// ベイト計算
	//////////////////////////////////////////////
	private static int _BBCompare( _BBNode i_A, _BBNode i_B )
	{
        // 同時刻ならベイトの方にかかる
        if( i_A.UT == i_B.UT )
            return ( i_A.TYPE - i_B.TYPE ); 
        // Equal times return Bait (1) minus Born (2), which is negative, so feeding sorts first.
        // Otherwise the time difference is returned as an int; for example, 1000 against 2800
        // gives -1800.
        return (int)(i_A.UT - i_B.UT);
	}

}
