using System;
using System.Collections.Generic;
using GooglePlayGames.BasicApi;
using JetBrains.Annotations;
using LitJson;
using Skeleton.Http;
using UnityEngine;
using Object=UnityEngine.Object;

namespace Lorleria.Http
{
    #region test class
    
    /// <summary>
    /// One request envelope for many calls. Nested members start as null, and each call fills only
    /// the parts it needs.
    /// </summary>
    public class RequestDao : JsonDao
    {
        /// <summary> 앱 문서에 대한 액세스 키 </summary>
        public string accessKey;
        /// <summary> 클라이언트 버젼 </summary>
        public int version;
        public int idx;
        /// <summary> 클라이언트가 있는 책 ID </summary>
        public int bookIndex;
        /// <summary> 클라이언트가 읽는 도표 ID </summary>
        public int diagramIndex;
        /// <summary> 지역 </summary>
        public string locale;
        /// <summary> 플래이여부 </summary>
        public string play;
        /// <summary> 년도별 학습 커리큘럼 </summary>
        public int courseIndex;
        
        /// <summary> 앱 정보 </summary>
        public AppInfoDao appInfo;
        /// <summary> 클라이언트 정보 </summary>
        public DeviceInfoDao deviceInfo;
        /// <summary> user Id, Pw 아이디 | 암호 </summary>
        public RequestAccountDao account;
        /// <summary> 클라이언트가 읽는 책의 단원과 페이지 정보 </summary>
        public UnitDao unit;
        /// <summary> 클라이언트가 학습하는 내용을 표현하는 정보 </summary>
        public AnswerDao answer;
        /// <summary> 컨텐츠 정보</summary>
        public ContentInfoDao content;
        /// <summary> bookModel</summary>
        public RequestBookDao book;
        /// <summary> 책을 보고있는지 여부 </summary>
        public ReadPageDao read;
        /// <summary> 컨텐츠 다운로드를 받기 위해 필요한 보안 정보</summary>
        public RequestDownloadAuthDao auth;
        /// <summary> 도서 퀴즈 정보 </summary>
        public RequestBookQuizDao quiz;
        /// <summary> 도서 도표 정보 </summary>
        public RequestBookDiagramDao diagram;
        /// <summary>낱말 퀴즈 정보</summary>
        public RequestVocaDao vocabulary;
        /// <summary>관심사 목록</summary>
        public InterestDao[] interestList;
    }

    /// <summary> AppInfo </summary>
    public class AppInfoDao : JsonDao
    {
        /// <summary> 패키지 명</summary>
        public string id;
        /// <summary> 앱 버젼</summary>
        public string version;
        /// <summary> 클라이언트 os 타입</summary>
        public string osType;
        /// <summary> 메뉴얼 콘텐츠 설치 여부</summary>
        public string developYn;
        /// <summary>
        /// Filled from app constants and the device at construction, so a new instance already
        /// describes this client with no further setup.
        /// </summary>
        public AppInfoDao()
        {
            id = Constants.AppID;
            version = Application.version;
            osType = DeviceManager.GetOSType();
            developYn = Constants.DevelopYn;
        }
    }
    
    //StemBook/request/deviceInfo
    public class DeviceInfoDao : JsonDao
    {
        ///<summary> device id </summary>
        public string id;

        /// <summary> device token </summary>
        public string token;

        /// <summary> 클라이언트의 모델 </summary>
        public string model;

        /// <summary> 클라이언트의 os 정보 </summary>
        public string os;

        /// <summary> 클라이언트 os 버젼 </summary>
        public string osVersion;
        /// <summary>
        /// Queries DeviceManager every time an instance is created. The values are a snapshot taken
        /// at that moment and are not refreshed later.
        /// </summary>
        public DeviceInfoDao()
        {
            id = DeviceManager.GetDeviceId();
            token = DeviceManager.GetToken();
            model = DeviceManager.GetDeviceModel();
            os = DeviceManager.GetOS();
            osVersion = DeviceManager.GetOSVersion();
        }
    }

    
    /// <summary> 계정정보 </summary>
    public class RequestAccountDao: JsonDao
    {
        /// <summary> 계정의 ID </summary>
        public string id;
        /// <summary> 계정 비밀 번호 </summary>
        public string pw;
    }

    /// <summary> 책 퀴즈 풀이 결과 </summary>
    public class AnswerDao : JsonDao
    {
        /// <summary> 년도 ( &  규칙 : 퀴즈 등록을 하는 시점의 년도)</summary>
        public string regYear;
        public string season;
        /// <summary> 낱말  퀴즈 풀이 결과</summary>
        public string gnl;
        /// <summary> 도서 퀴즈 풀이 결과</summary>
        public string bookGnl;
        /// <summary> 도서 선다형 </summary>
        public string option;
        public string group;
        /// <summary> 클라이언트가 읽는 책의 도서 ISBN 코드 </summary>
        public string isbn;
        public string status;
        public string[] nowPages;
        public BookQuizInfoDao quiz;
    }

    /// <summary> 컨텐츠 다운로드 키 관련 정보 </summary>
    public class RequestDownloadAuthDao : JsonDao
    {

        /// <summary> 키 </summary>
        public string code;
        /// <summary>버튼상태</summary>
        public string changeStatus;
    }
    
    /// <summary>
    /// Carries the same sources as AppInfoDao under other names: appId matches id and appVersion
    /// matches version. Change both constructors together so the two payloads stay consistent.
    /// </summary>
    [Serializable]
    public class AppCheckRequestDao : JsonDao
    {
        /// <summary>클라이언트 OS 타입</summary>
        public string osType;
        /// <summary> 앱 버젼</summary>
        public string appVersion;
        /// <summary> 패키지 명</summary>
        public string appId;
        /// <summary> 개발용 앱 여부</summary>
        public string developYn;
        public AppCheckRequestDao()
        {
            osType = DeviceManager.GetOSType();
            appVersion = Application.version;
            appId = Constants.AppID;
            developYn = Constants.DevelopYn;
        }
    }
    
    /// <summary> 도서 정보</summary>
    [Serializable]
    public class RequestBookDao : JsonDao
    {
        /// <summary> isbn 인덱스 </summary>
        public int? idx;
        /// <summary> isbn 코드 </summary>
        [CanBeNull] public string isbn;
        /// <summary> 북마크 여부 </summary>
        public int? like;

        /// <summary>
        /// Sets only idx. isbn and like stay null, so the request identifies the book by index
        /// alone.
        /// </summary>
        public RequestBookDao(int _idx)
        {
            idx = _idx;
        }

        /// <summary>
        /// Sets only isbn. idx and like stay null. There is no parameterless constructor, so one
        /// identifier must always be chosen when creating this in code.
        /// </summary>
        public RequestBookDao(string _isbn)
        {
            isbn = _isbn;
        }
    }
    
    /// <summary> 도서 정보</summary>
    [Serializable]
    public class RequestBookReadDao : JsonDao
    {
        /// <summary> isbn 인덱스 </summary>
        public int idx;
        /// <summary> page 정보 클래스</summary>
        public ReadPageDao page;

        /// <summary>
        /// page stays null until it is assigned after construction.
        /// </summary>
        public RequestBookReadDao(int _idx)
        {
            idx = _idx;
        }
    }

    /// <summary> 북 퀴즈 정보 </summary>
    public class RequestBookQuizDao : JsonDao
    {
        /// <summary> 아이템 인덱스 </summary>
        public int itemIndex;
        /// <summary> 퀴즈 문제 인덱스</summary>
        public int questionIndex;
        /// <summary> 퀴즈 인덱스</summary>
        public int quizIndex;
        /// <summary> 틀린 갯수</summary>
        public int wrongCount;
        /// <summary> 답안 값</summary>
        public string value;
        /// <summary>학습 시간</summary>
        public int studySec;
    }

    /// <summary> 북 도표 정보 </summary>
    public class RequestBookDiagramDao : JsonDao
    {
        /// <summary> 도좌 테이블 인덱스</summary>
        public int studyIndex;
        /// <summary> 도표 정보 인덱스</summary>
        public int wordId;
        /// <summary> 틀린 갯수</summary>
        public int wrongCount;
        /// <summary> 단어</summary>
        public string word;
        /// <summary>학습 시간</summary>
        public int studySec;
    }

    /// <summary> 단어 정보 </summary>
    public class RequestVocaDao : JsonDao
    {
        /// <summary> 낱말 인덱스</summary>
        public int idx;
        /// <summary>북 인텍스</summary>
        public int bookIndex;
        /// <summary>페이지 넘버</summary>
        public int pageNum;

        /// <summary>문장</summary>
        public string sentence;

        /// <summary>단어</summary>
        public string word;

        /// <summary>단어 넘버</summary>
        public int wordNum;
        
        /// <summary>취소하는 낱말 인덱스 리스트</summary>
        public List<int> idxList;
    }
    #endregion
}
