// LMS runtime of SCORM 1.2 and AICC (API binding) packages. loadSCO starts the player and the LMS
// session; unloadSCO records the status and ends the session. Without an LMS only the player runs.
var lmsApi = null;

function loadSCO() {
    $(window).resize(resizer);
    $(window).bind('load', atload);
    $(document).ready(resizer);
    lmsApi = getAPI();
    if (lmsApi) {
        lmsApi.LMSInitialize('');
    }
}

function unloadSCO(status) {
    if (lmsApi) {
        lmsApi.LMSSetValue('cmi.core.lesson_status', status);
        lmsApi.LMSCommit('');
        lmsApi.LMSFinish('');
        lmsApi = null;
    }
    return true;
}
