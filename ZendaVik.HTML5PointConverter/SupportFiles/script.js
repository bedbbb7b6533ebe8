// HTML5Point player: shows the converted slides one at a time, scaled to the window, with the
// toolbar, the notes panel, links and media. The page defines gv (t: slide count, a: asset folder,
// sh/sw: slide size, i: background number of each slide, f: scale, 0 to fit the window), anima
// (each slide's schedule, run by animation.js), notes and gfc (embedded faces).
var cur = 0;            // slide shown, 0 before the start
var clickAdvance = true; // false while the pointer is over a link or media shape
var started = 0;        // time the presentation started

// Browser dimensions: the window's inner size.
function gBD() {
    gv.w = window.innerWidth;
    gv.h = window.innerHeight;
}

// Loads the embedded faces so that text shows in them from the first slide.
function gfl() {
    if (typeof gfc != 'undefined' && document.fonts) {
        $.each(gfc, function (i, face) { document.fonts.load("1em '" + face + "'"); });
    }
}

// Gives each slide its background, each shape picture its file and each media element its sources.
$(function () {
    for (var n = 1; n <= gv.t; n++) {
        $('#s' + n + 's0 > img:first').attr('src', gv.a + '/sb' + gv.i[n] + '.jpeg');
    }
    $('.SC img:not([src])').each(function () {
        var shape = $(this).parents('div').filter(function () { return /^s\d+s[1-9]\d*$/.test(this.id); }).first();
        $(this).attr('src', gv.a + '/' + shape.attr('id') + '.png').on('error', function () { $(this).css('visibility', 'hidden'); });
    });
    $('.SC video, .SC audio').each(function () {
        var id = $(this).parents('div').filter(function () { return /^s\d+s[1-9]\d*$/.test(this.id); }).first().attr('id');
        var video = this.tagName == 'VIDEO';
        var file = gv.a + '/' + (video ? 'v' : 'a') + id;
        $(this).append('<source src="' + file + (video ? '.mp4" type="video/mp4">' : '.mp3" type="audio/mpeg">'))
            .append('<source src="' + file + '.ogg" type="' + (video ? 'video' : 'audio') + '/ogg">');
        if (video) $(this).css({ position: 'absolute', left: 0, top: 0, display: 'none' });
    });
    $('#resizer').click(function () { if (cur > 0 && clickAdvance) next(); });
});

// Scales the slide area to the window, or by gv.f, above the toolbar.
function resizer() {
    gBD();
    var scale = gv.f || Math.min(gv.w / gv.sw, (gv.h - 50) / gv.sh);
    $('#player').css({ width: gv.w + 'px', height: gv.h + 'px' });
    $('#resizer').css({
        left: Math.max(0, (gv.w - gv.sw * scale) / 2) + 'px', top: Math.max(0, (gv.h - 50 - gv.sh * scale) / 2) + 'px',
        transform: 'scale(' + scale + ')', 'transform-origin': '0 0'
    });
    $('#play').css({ left: (gv.w - 200) / 2 + 'px', top: (gv.h - 250) / 2 + 'px' });
}

// The page has loaded: the loading image gives way to the start image.
function atload() {
    $('#loadingImg').hide();
    $('#play').show();
}

// Starts the presentation at slide 1.
function fnPre() {
    $('#idpre').hide();
    $('#progress, #buttonDiv').css('opacity', 1);
    $('#statustotal').text('/ ' + gv.t);
    started = new Date().getTime();
    setInterval(function () {
        var s = Math.floor((new Date().getTime() - started) / 1000);
        $('#times').text((s < 600 ? '0' : '') + Math.floor(s / 60) + ':' + (s % 60 < 10 ? '0' : '') + s % 60);
    }, 1000);
    go(1);
}

// Shows slide n from its start and keeps the toolbar and notes current.
function go(n) {
    if (cur > 0) {
        $('#s' + cur + 's0 video, #s' + cur + 's0 audio').each(function () { this.pause(); });
        $('#s' + cur + 's0').stop(true, true).hide();
    }
    cur = n;
    $('#current').val(n);
    $('#Bar').css('width', Math.round(250 * n / gv.t) + 'px');
    if ($('#panel').is(':visible')) showNotes();
    startSlide(n);
}

// Runs the current slide's next effect group, or moves to the next slide when none is left.
function next() {
    if (cur == 0) return;
    if (!runNextGroup()) {
        if (cur < gv.t) go(cur + 1);
    }
}

// Goes back a slide.
function prev() {
    if (cur > 1) go(cur - 1);
}

// Moves with the arrow keys, Page Up/Down and space; typing in the slide number box is left alone.
function keychanger(event) {
    if (cur == 0 || (event.target && event.target.id == 'current')) return;
    var key = event.keyCode;
    if (key == 37 || key == 38 || key == 33) prev();
    if (key == 39 || key == 40 || key == 34 || key == 32) next();
}

// Enter in the slide number box jumps to that slide when it is in range.
function EnterCurrent(event) {
    if (event.keyCode != 13 && event.which != 13) return;
    var n = parseInt($('#current').val(), 10);
    if (cur > 0 && n >= 1 && n <= gv.t) {
        go(n);
    } else {
        $('#current').val(cur || '');
    }
}

// Opens and closes the notes panel.
function sHp() {
    $('#panel').toggle();
    showNotes();
}

function showNotes() {
    var text = typeof notes != 'undefined' && notes['s' + cur] ? notes['s' + cur] : '\u00a0';
    $('#noteDisplay').text(text);
}

// A link: mode 0 goes to slide target, mode 1 opens the URL in a new window.
function hwr(el, mode, target) {
    if (mode == 1) {
        window.open(target, '_blank');
    } else if (target >= 1 && target <= gv.t) {
        go(target);
    }
}

// While the pointer is over a link or media shape, a click does not advance the slide.
function RListener() {
    clickAdvance = false;
}

function AListener() {
    clickAdvance = true;
}

// Plays or pauses the video of a video shape.
function video(el, from) {
    var v = $(el).find('video').show()[0];
    if (v.paused) v.play(); else v.pause();
}

// Plays or pauses the sound of an audio shape.
function audio(el) {
    var a = $(el).find('audio')[0];
    if (a.paused) a.play(); else a.pause();
}
